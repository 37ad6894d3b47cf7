using UnityEngine;

/// <summary>
/// The menu manager the newsfeed menu is given (GameEngineNewsfeedMenu.menuManager).
/// </summary>
public class GameEngineMenuManager : MonoBehaviour {
}
