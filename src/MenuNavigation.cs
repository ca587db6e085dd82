using UnityEngine;

/// <summary>
/// The menus: the main menu is open when the game starts; the game-over and level-complete menus stay
/// open until ToMainMenu.
/// </summary>
public class MenuNavigation : MonoBehaviour {
	private static MenuNavigation _Instance = null;

	public GameObject MainMenu;
	public GameObject GameOverMenu;
	public GameObject LevelCompleteMenu;

	public static MenuNavigation Instance()
	{
		return _Instance;
	}

	// Use this for initialization
	void Start ()
	{
		_Instance = this;
		ToMainMenu();
	}

	void Open (GameObject menu)
	{
		MainMenu.SetActive(menu == MainMenu);
		GameOverMenu.SetActive(menu == GameOverMenu);
		LevelCompleteMenu.SetActive(menu == LevelCompleteMenu);
	}

	/// <summary>
	/// The main menu's play button: closes the menus and starts the saved level.
	/// </summary>
	public void Play ()
	{
		Open(null);
		Game.Instance().LoadLastLevel();
		Game.Instance().Restart();
	}

	public void ToMainMenu ()
	{
		Open(MainMenu);
	}

	public void OnGameOver ()
	{
		Open(GameOverMenu);
	}

	public void OnVictory ()
	{
		Open(LevelCompleteMenu);
	}
}
