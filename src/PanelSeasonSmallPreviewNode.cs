using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small season tile in the quick-game season lists. Its Button is on the node itself; the
/// highlight is shown while the season is the selected one.
/// </summary>
public class PanelSeasonSmallPreviewNode : MonoBehaviour {
    public SeasonDefinition seasonDefinition;
    public Button button;
    public Text labelSeasonName;
    public GameObject imageSelected;

    private bool isSelected;

    public bool selected {
        get { return isSelected; }
        set {
            isSelected = value;
            imageSelected.SetActive(value);
        }
    }

    public void Start() {
        labelSeasonName.text = seasonDefinition.seasonName;
    }
}
