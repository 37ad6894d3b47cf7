using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Page dots: one child Image per page. SetPage shows as many dots as there are pages and lights
/// the current one.
/// </summary>
public class GameEngineScrollIndicators : MonoBehaviour {
    public Color colorActive = Color.white;
    public Color colorInactive = new Color(1f, 1f, 1f, 0.3f);

    public void SetPage(int page, int count) {
        for (int i = 0; i < transform.childCount; i++) {
            Transform dot = transform.GetChild(i);
            dot.gameObject.SetActive(i < count);
            Image image = dot.GetComponent<Image>();
            if (image != null) {
                image.color = (i == page) ? colorActive : colorInactive;
            }
        }
    }
}
