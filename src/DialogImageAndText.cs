/*
 * A two-button dialog with title, subheader, text and image fields, shown through MenuManager.
 * Awake clears both button labels and hides bigImage, and the caller sets the content and
 * delegates. Each button plays the click sound, pops the menu if its own close flag is set, then
 * runs its delegate; closing destroys the GameObject. Unlike Dialog, opening does not hide buttons
 * whose labels are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogImageAndText: Menu {
	
	
	public delegate void onLeftButtonDelegate();
	public delegate void onRightButtonDelegate();
	
	
	private MenuManager menuManager;
	
	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;
	public GameObject panelSubHeader;
	public GameObject panelImage;
	public GameObject panelText;

	public Text labelImageText;
	public Text labelText;
	public Text labelSubHeader;
	public Text labelTitle;
	
	public Text labelButtonLeft;
	public Text labelButtonRight;
	
	public Image buttonImageLeft;
	public Image buttonImageRight;
	public Image image;
    public Image bigImage;
	public onLeftButtonDelegate onLeftButton;
	public onRightButtonDelegate onRightButton;

    /// <summary>
    /// Set either one to false to keep the dialog open when that button is clicked.
    /// </summary>
    public bool closeOnLeftButtonClicked = true;
    public bool closeOnRightButtonClicked = true;

	public override void	Awake() {
		base.Awake();
		
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		
		labelButtonLeft.text = string.Empty;
		labelButtonRight.text = string.Empty;
        bigImage.gameObject.SetActive(false);
	}
	
	public void OnLeftButtonClicked() {

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        if (closeOnLeftButtonClicked)
        {
            menuManager.PopMenu();
        }
        if (onLeftButton != null) onLeftButton();	
	}
	
	public void OnRightButtonClicked() {

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        if (closeOnRightButtonClicked)
        {
            menuManager.PopMenu();
        }
        if (onRightButton != null) onRightButton();
	}
	
	
	public override void OnMenuOpen() {
		base.OnMenuOpen();
	}
	
	public override void OnMenuClosed() {
		Destroy(this.gameObject);
	}
}
