/*
 * A reusable three-button message dialog shown through MenuManager. Awake clears all button
 * labels, and the caller fills in labels and delegates before the dialog opens. OnMenuOpen then
 * shows only the buttons whose label is not empty. Each click plays the click sound, pops the menu
 * unless dontCloseOnButtonClick is set, and then invokes that button's delegate. Closing destroys
 * the dialog's GameObject, so each instance serves one showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : Menu {


    public delegate void onLeftButtonDelegate();
    public delegate void onRightButtonDelegate();
    public delegate void onMiddleButtonDelegate();


    private MenuManager menuManager;

    public GameObject panelButtonLeft;
	public GameObject panelButtonRight;
    public GameObject panelButtonMiddle;

    public Image buttonImageLeft;
	public Image buttonImageRight;
    public Image buttonImageMiddle;

    public Text labelHeader;
    public Text labelTitle;
	public Text labelText;

	public Text labelButtonLeft;
	public Text labelButtonRight;
    public Text labelButtonMiddle;
	
	public onLeftButtonDelegate onLeftButton;
	public onRightButtonDelegate onRightButton;
    public onMiddleButtonDelegate onMiddleButton;

    /// <summary>
    /// When true, the buttons only run their delegates and the dialog stays open.
    /// </summary>
    public bool dontCloseOnButtonClick = false;


    public override void	Awake() {
		base.Awake();
		
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		
		labelButtonLeft.text = string.Empty;
		labelButtonRight.text = string.Empty;
        labelButtonMiddle.text = string.Empty;
        panelButtonMiddle.gameObject.SetActive(false);
    }

    /// <summary>
    /// Virtual so that subclasses can extend the left button's handling.
    /// </summary>
    public virtual void OnLeftButtonClicked() {

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        if (!dontCloseOnButtonClick)
        {
            menuManager.PopMenu();
        }
        // The callback runs after the pop request; with a null delegate, the click only closes the
        // dialog.
        if (onLeftButton != null) onLeftButton();	
	}
	
	public void OnRightButtonClicked() {

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        if (!dontCloseOnButtonClick)
        {
            menuManager.PopMenu();
        }
        if (onRightButton != null) onRightButton();
	}

    public void OnMiddleButtonClicked()
    {

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        if (!dontCloseOnButtonClick)
        {
            menuManager.PopMenu();
        }
        if (onMiddleButton != null) onMiddleButton();
    }

    public override void OnMenuOpen() {
		if(labelButtonLeft.text != string.Empty) {
			panelButtonLeft.SetActive(true);
		} else {
			panelButtonLeft.SetActive(false);
		}
		
		if(labelButtonRight.text != string.Empty) {
			panelButtonRight.SetActive(true);
		} else {
			panelButtonRight.SetActive(false);
		}

        if (labelButtonMiddle.text != string.Empty)
        {
            panelButtonMiddle.SetActive(true);
        }
        else
        {
            panelButtonMiddle.SetActive(false);
        }
        base.OnMenuOpen();		
	}
	
	public override void OnMenuClosed() {
        Destroy(this.gameObject);
    }

}
