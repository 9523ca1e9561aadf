/*
 * Quit-confirmation panel: quitting goes to GameManager, while closing and the back button return
 * through the assigned MainMenuController.
 */
using UnityEngine;

public class QuitGameMessage : PanelBase {
	public MainMenuController _mainMenuController;
	
	void Start() {
		InitPanel();
	}
	
	public void QuitGame() {
		GameManager.Instance.QuitGameHandler();
	}
	
	public void CloseMessageBox() {
		_mainMenuController.CloseQuitGameMessage();
	}
	
	public override void BackPuttonPressed () {
		CloseMessageBox();
	}
}
