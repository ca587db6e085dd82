// The host's part of the start, which the Unity editor holds for the game: the scene and the
// Satellite prefab, built in code, the commands that a player types, and one line of what the
// screen shows.
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
	public Game Game;
	public MenuNavigation Menus;
	public AdManager Ads;

	/// <summary>A fresh scene, as at a new run of the program.</summary>
	public static Scene Build()
	{
		PlayerLoop.Clear();
		var scene = new Scene();

		var prefab = new GameObject("Satellite");
		prefab.AddComponent<SphereCollider>().radius = 0.5f;
		prefab.AddComponent<LineRenderer>();
		var number = new GameObject("Number");
		number.transform.SetParent(prefab.transform);
		prefab.AddComponent<Satellite>().textMesh = number.AddComponent<TextMesh>();
		Resources.Register("Satellite", prefab);

		var hub = new GameObject("CentralSpinner");
		hub.transform.position = new Vector3(0, 2, 0);
		CentralSpinner spinner = hub.AddComponent<CentralSpinner>();
		spinner.MainCollider = hub.AddComponent<SphereCollider>();
		spinner.MainCollider.radius = 2;

		var game = new GameObject("Game");
		game.AddComponent<Animator>();
		scene.Game = game.AddComponent<Game>();
		scene.Game.ACentralSpinner = hub;
		scene.Game.Clip = new GameObject("Clip");
		scene.Game.CannonPosition = new GameObject("CannonPosition").transform;
		scene.Game.CannonPosition.position = new Vector3(0, -4, 0);
		scene.Game.LevelNumberMesh = hub.AddComponent<TextMesh>();
		scene.Game.TutorialText_Mesh = new GameObject("TutorialText").AddComponent<Text>();
		scene.Game.PinAttachedSounds = new[] { new AudioClip { name = "pin1" }, new AudioClip { name = "pin2" } };
		scene.Game.PlayerSatellitesCount = 4;
		// The clip brings the next ball up in 0.1 s; below a speed of 10 it touches the ball just fired.
		scene.Game.BallsVelocity = 15;

		scene.Menus = new GameObject("MenuNavigation").AddComponent<MenuNavigation>();
		scene.Menus.MainMenu = new GameObject("main menu");
		scene.Menus.GameOverMenu = new GameObject("game over");
		scene.Menus.LevelCompleteMenu = new GameObject("level complete");

		var sound = new GameObject("SoundManager");
		sound.AddComponent<AudioSource>();
		sound.AddComponent<SoundManager>();
		new GameObject("SocialComponent").AddComponent<SocialComponent>().LeaderboardId = "levels_cleared";
		scene.Ads = new GameObject("AdManager").AddComponent<AdManager>();
		return scene;
	}

	/// <summary>
	/// play (the main menu's play button), tap (a touch of one frame), e (the E key for one frame) or
	/// wait SECONDS; false for anything else.
	/// </summary>
	public bool Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault())
		{
			case "play":
				if (Menus.MainMenu.activeSelf)
					Menus.Play();
				return true;
			case "tap":
				Input.touchCount = 1;
				PlayerLoop.Frame();
				Input.touchCount = 0;
				return true;
			case "e":
				Input.keysDown.Add(KeyCode.E);
				PlayerLoop.Frame();
				Input.keysDown.Clear();
				return true;
			case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
				PlayerLoop.Run(seconds);
				return true;
			default:
				return false;
		}
	}

	public string Screen()
	{
		GameObject menu = new[] { Menus.MainMenu, Menus.GameOverMenu, Menus.LevelCompleteMenu }.FirstOrDefault(m => m.activeSelf);
		return "level " + Game.LevelNumberMesh.text
			+ " | tutorial: " + Game.TutorialText_Mesh.text?.Replace('\n', ' ')
			+ " | menu: " + (menu == null ? "none" : menu.name)
			+ " | balls on the hub: " + Game.ACentralSpinner.transform.childCount
			+ " | in the clip: " + Game.Clip.transform.childCount;
	}
}
