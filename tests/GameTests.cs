using UnityEngine;
using Xunit;

// The tests share the engine stand-in's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's jobs, through the start's scene and the player loop, each from a fresh scene and its
/// own saved level.
/// </summary>
public class GameTests
{
	internal static Scene Fresh(int level)
	{
		PlayerPrefs.SetInt("LEVEL_KEY", level);
		Scene scene = Scene.Build();
		// One frame lets the scripts start, so the main menu is open before any command.
		PlayerLoop.Frame();
		return scene;
	}

	internal static string Output(Action action)
	{
		TextWriter stdout = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			// Console.Out is restored even when the action throws, so a failing assert never
			// leaves later output captured.
			Console.SetOut(stdout);
		}
		return output.ToString();
	}

	/// <summary>Runs the program with typed input and returns the screens that it printed.</summary>
	static string[] RunProgram(string input)
	{
		TextReader stdin = Console.In;
		Console.SetIn(new StringReader(input));
		try
		{
			// The entry point runs the program's top-level statements. They end when the
			// StringReader runs out and ReadLine gives null.
			string output = Output(() => typeof(Scene).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
			return output.Split('\n').Where(line => line.StartsWith("level ")).ToArray();
		}
		finally
		{
			Console.SetIn(stdin);
		}
	}

	static void Do(Scene scene, params string[] commands)
	{
		foreach (string command in commands)
			Assert.True(scene.Command(command));
	}

	/// <summary>
	/// Turns the hub's rotation about z into degrees. For a turn θ, z = sin(θ/2) and w = cos(θ/2),
	/// so 2·atan2(z, w) = θ. For example, 102° gives z ≈ 0.777 and w ≈ 0.629, and back 102.
	/// </summary>
	static float Angle(GameObject hub) => 2 * MathF.Atan2(hub.transform.localRotation.z, hub.transform.localRotation.w) * 180 / MathF.PI;

	static float Distance(Transform a, Transform b) => Vector3.Distance(a.position, b.position);

	[Fact]
	public void StartOpensTheMainMenuWithTheBallsInTheClipAndPlayFrozen()
	{
		PlayerPrefs.SetInt("LEVEL_KEY", 0);
		string[] screens = RunProgram("wait 1\ntap\n");

		Assert.Equal("level 1 | tutorial:  | menu: main menu | balls on the hub: 0 | in the clip: 4", screens[0]);
		// The third screen comes after the tap; matching the first shows that waiting and tapping
		// on the main menu change nothing.
		Assert.Equal(screens[0], screens[2]);
		Game game = Game.Instance();
		Assert.True(game.IsGameOver());
		Assert.Equal(0f, Angle(game.ACentralSpinner));
		Assert.True(Distance(game.Clip.transform.GetChild(3), game.CannonPosition) < 0.001f);
	}

	[Fact]
	public void PlayLoadsTheSavedLevelAndStartsIt()
	{
		Scene scene = Fresh(1);
		Do(scene, "play");

		// Saved level 1 shows as level 2, with one ball already on its hub.
		Assert.Equal("level 2 | tutorial: try to avoid other balls | menu: none | balls on the hub: 1 | in the clip: 4", scene.Screen());
		Assert.False(scene.Game.IsGameOver());
		Assert.Equal(100f, scene.Game.ACentralSpinner.GetComponent<CentralSpinner>().Speed);
		Transform clip = scene.Game.Clip.transform;
		Assert.Equal(new[] { "1", "2", "3", "4" }, Enumerable.Range(0, 4).Select(i => clip.GetChild(i).GetComponent<Satellite>().textMesh.text));
		Assert.True(Distance(clip.GetChild(3), scene.Game.CannonPosition) < 0.001f);
	}

	/// <summary>
	/// Each row gives the saved level, then what it should load: hub speed, hub balls, player balls
	/// and tutorial text. Scheduled levels add the speeds the hub cycles through and the seconds
	/// each lasts; the others give null.
	/// </summary>
	[Theory]
	[InlineData(0, -90f, 0, 4, "tap screen\nto shoot a ball", null, null)]
	[InlineData(7, 96f, 6, 9, "", null, null)]
	[InlineData(6, -93f, 5, 9, "", new[] { -93, -37 }, new[] { 3f, 1f })]
	[InlineData(9, 102f, 5, 11, "", new[] { 102, -32 }, new[] { 3f, 2f })]
	public void LoadLastLevelSetsTheLevelsHubBallsAndSchedule(int level, float speed, int hubBalls, int playerBalls, string tutorial, int[] speeds, float[] intervals)
	{
		Scene scene = Fresh(level);
		scene.Game.LoadLastLevel();

		CentralSpinner spinner = scene.Game.ACentralSpinner.GetComponent<CentralSpinner>();
		Assert.Equal((speed, hubBalls, playerBalls, tutorial), (spinner.Speed, scene.Game.ACentralSpinner.transform.childCount, scene.Game.PlayerSatellitesCount, scene.Game.TutorialText_Mesh.text));
		Assert.Equal(speeds, spinner.Speeds);
		Assert.Equal(intervals, spinner.TimeIntervals);
	}

	[Fact]
	public void TheHubTurnsAtItsSpeedAndFollowsItsScheduleRoundAndRound()
	{
		Scene scene = Fresh(9);
		CentralSpinner spinner = scene.Game.ACentralSpinner.GetComponent<CentralSpinner>();
		Do(scene, "play", "wait 1");
		Assert.Equal(102f, Angle(scene.Game.ACentralSpinner), 1f);

		// At 3.1 s the first 3 s interval is over, so the speed is -32. At 5.1 s the 2 s interval
		// is over too, and the schedule starts again at 102.
		Do(scene, "wait 2.1");
		Assert.Equal(-32f, spinner.Speed);
		Do(scene, "wait 2");
		Assert.Equal(102f, spinner.Speed);
	}

	[Fact]
	public void ATapOrTheEKeyFiresTheTopBallAndTheClipBringsUpTheNext()
	{
		Scene scene = Fresh(0);
		Transform clip = scene.Game.Clip.transform;
		Do(scene, "play", "tap");
		Assert.Equal(4, clip.childCount);

		// Of two taps in a row only the first fires. The top ball is the clip's last child, here
		// index 2, and 0.1 s later it is at the cannon.
		Do(scene, "wait 0.5", "tap", "tap");
		Assert.Equal(3, clip.childCount);
		Do(scene, "wait 0.1");
		Assert.True(Distance(clip.GetChild(2), scene.Game.CannonPosition) < 0.001f);

		Do(scene, "wait 1", "tap");
		Assert.Equal(2, clip.childCount);
		Do(scene, "wait 1", "e");
		Assert.Equal(1, clip.childCount);
	}

	[Fact]
	public void ABallThatReachesTheHubSticksAndTurnsWithIt()
	{
		Scene scene = Fresh(0);
		GameObject hub = scene.Game.ACentralSpinner;
		Do(scene, "play", "wait 0.6");
		string output = Output(() => Do(scene, "tap", "wait 0.5"));

		Assert.Matches("sound: pin[12]", output);
		Transform ball = hub.transform.GetChild(0);
		Vector3 before = ball.position;
		float radius = Distance(ball, hub.transform);
		Do(scene, "wait 0.5");
		// The ball moves more than a unit yet keeps its distance to the hub's centre, so it turns
		// with the hub instead of flying on.
		Assert.True(Vector3.Distance(before, ball.position) > 1f);
		Assert.Equal(radius, Distance(ball, hub.transform), 3);
		LineRenderer line = ball.GetComponent<LineRenderer>();
		// The ball's line runs from the ball to the hub's centre.
		Assert.Equal((ball.position, hub.transform.position), (line.GetPosition(0), line.GetPosition(1)));
	}

	[Fact]
	public void WhenEveryBallHasStuckTheLevelIsWonAndTheNextOneSaved()
	{
		Scene scene = Fresh(0);
		GameObject hub = scene.Game.ACentralSpinner;
		// Level 0 has four player balls and none on the hub, so three taps leave one ball to go.
		Do(scene, "play", "wait 1", "tap", "wait 1", "tap", "wait 1", "tap", "wait 1");
		Assert.Contains("menu: none | balls on the hub: 3", scene.Screen());

		Do(scene, "tap", "wait 0.5");
		Assert.Contains("menu: level complete | balls on the hub: 4", scene.Screen());
		Assert.Equal("SuccessAnimation", scene.Game.GetComponent<Animator>().state);
		Assert.Equal(0f, hub.GetComponent<CentralSpinner>().Speed);
		Assert.True(Distance(hub.transform.GetChild(0), hub.transform) > 3f);
		// The next level is not saved yet. Saving it, reporting a score of 1 and opening the main
		// menu all follow 0.8 s later.
		Assert.Equal(0, PlayerPrefs.GetInt("LEVEL_KEY", 0));

		string output = Output(() => Do(scene, "wait 0.8"));
		Assert.Contains("leaderboard levels_cleared: score 1", output);
		Assert.Equal((1, 1), (PlayerPrefs.GetInt("LEVEL_KEY", 0), PlayerPrefs.GetInt("LastScore", 0)));
		Assert.Contains("menu: main menu", scene.Screen());
	}

	[Fact]
	public void ABallThatTouchesAnotherEndsTheGameOnceAndNothingSticksAfter()
	{
		Scene scene = Fresh(1);
		GameObject hub = scene.Game.ACentralSpinner;
		Transform clip = scene.Game.Clip.transform;
		// The first ball meets the hub's ball; the second is still in flight when the game ends.
		Do(scene, "play", "wait 2.4", "tap", "wait 0.14", "tap", "wait 0.2");
		Assert.True(scene.Game.IsGameOver());
		Vector3 clipAtEnd = clip.position;
		// The Game object's first child is taken as the ball left in flight.
		Transform loose = scene.Game.transform.GetChild(0);
		float looseAtEnd = loose.position.y;
		float angle = Angle(hub);
		Transform hubBall = hub.transform.GetChild(0);

		Do(scene, "wait 0.5");
		Assert.Equal("FailureAnimation", scene.Game.GetComponent<Animator>().state);
		// The hub keeps only its own ball and the clip holds two, so neither fired ball stuck.
		Assert.Contains("menu: game over | balls on the hub: 1 | in the clip: 2", scene.Screen());
		Assert.Equal(angle, Angle(hub));
		Do(scene, "wait 0.5");
		Assert.Contains("menu: main menu", scene.Screen());

		Do(scene, "wait 2");
		// After two more seconds the clip and the loose ball have each dropped 10 units, and the
		// hub's ball sits 15 below the hub's centre.
		Assert.Equal(clipAtEnd.y - 10f, clip.position.y, 3);
		Assert.Equal(looseAtEnd - 10f, loose.position.y, 3);
		Assert.Equal((hub.transform.position - new Vector3(0, 15, 0)).y, hubBall.position.y, 3);
		// A loss leaves the saved level at 1.
		Assert.Equal(1, PlayerPrefs.GetInt("LEVEL_KEY", 0));
	}

	[Fact]
	public void TheLevelSavedByAWinOutlivesARunOfTheProgram()
	{
		PlayerPrefs.SetInt("LEVEL_KEY", 0);
		RunProgram("play\nwait 1\ntap\nwait 1\ntap\nwait 1\ntap\nwait 1\ntap\nwait 2\n");

		// A run with no input prints only its start screen, which loads the level 1 that the win
		// saved.
		Assert.StartsWith("level 2 |", RunProgram("")[0]);
	}
}
