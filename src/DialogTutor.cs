/*
 * A Dialog variant that pauses the game through Game.SetPause(true) once it has opened.
 */
using UnityEngine;

public class DialogTutor : Dialog {
	public override void OnMenuOpened(){
		base.OnMenuOpened();
		Game.SetPause(true);
	}

	public override void OnLeftButtonClicked(){
		base.OnLeftButtonClicked();
	}
	
	public override void OnMenuClosed(){
		base.OnMenuClosed();
	}
}
