// The start: does the engine's part (the scenes, the frames, typed commands, the screen as text).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Set only while the title scene is built and cleared again by Game, so Command and Screen use
	/// it to tell which scene is showing.
	/// </summary>
	static TitleController title;
	public static Player player;

	public static void Main()
	{
		Open();
		Console.WriteLine(Screen());
		for (string line; (line = Console.ReadLine()) != null;)
		{
			Console.WriteLine(Command(line));
		}
	}

	public static void Open()
	{
		// Title is scene 0 and Game is scene 1. LoadScene only queues the index for the end of a
		// frame, so the first frame builds the scene and the second runs its Awake, Start and
		// Update.
		Engine.scenes = new Action[] { Title, Game };
		SceneManager.LoadScene(0);
		Frames(2);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
		}
	}

	public static string Command(string line)
	{
		string command = line.Trim();
		float seconds = 0f;
		// play works only on the title, and retry or next only while their pop-up shows. Otherwise
		// those words fall through to the last test, which accepts them and just runs two frames.
		// Unknown input returns the help text without running any frames.
		if (command == "play" && title != null)
			title.PlayButtonPressed();
		else if (command == "tap")
			Engine.Tap();
		else if (player != null && (command == "retry" && Shown(player.gameOverPopUp) || command == "next" && Shown(player.levelCompletedPopUp)))
			player.RetryOrNextLevelTapped();
		else if (!(command is "play" or "retry" or "next" || command.StartsWith("wait ") && float.TryParse(command[5..], out seconds)))
			return "Commands: play, tap, wait SECONDS, retry, next";
		// Waits run 60 frames a second, so wait 0.5 runs 30 frames. A zero or negative wait, and
		// every other command, runs two frames, and the first of those turns a tap into a press.
		Frames(seconds > 0f ? (int)(seconds * 60f) : 2);
		return Screen();
	}

	static bool Shown(GameObject popUp) => popUp.activeInHierarchy;

	static string Text(GameObject shown) => shown.GetComponent<Text>().text;

	static string Place(Transform t) => $"({t.position.x:0.00}, {t.position.y:0.00})";

	/// <summary>
	/// Outside the title this reads the Game scene's player. Background prints -1 when the image
	/// shows none of backgroundSprites.
	/// </summary>
	public static string Screen()
	{
		if (title != null)
			return "Best " + Text(title.bestScoreText) + "   [Play]";
		Transform ball = player.transform;
		return $"{Text(player.currentLevelText)}   Score {Text(player.currentScoreText)}   Best {Text(player.bestScoreText)}"
			+ $"   Progress {player.progressSlider.GetComponent<Slider>().value:0.00}"
			+ $"   Background {Array.IndexOf(player.backgroundSprites, player.background.GetComponent<Image>().sprite)}"
			+ (Shown(player.progressSlider.transform.Find("Ball End").gameObject) ? "   Ball End" : "")
			+ (Shown(player.gameOverPopUp) ? "   [Game Over: retry]" : "")
			+ (Shown(player.levelCompletedPopUp) ? "   [Level Completed: next]" : "")
			+ $"\nBall {Place(ball)} heading {ball.up.x:0.00}, {ball.up.y:0.00}"
			+ string.Concat(Engine.objects.Where(o => o.activeInHierarchy && o.tag is "Circle" or "Spike")
				.Select(o => $"\n{o.tag} {Place(o.transform)}"));
	}

	static void Title()
	{
		title = Make<TitleController>("Title", null);
		title.bestScoreText = Make<Text>("Best Score", null).gameObject;
	}

	static void Game()
	{
		title = null;
		// The canvas scale of 0.005 turns local units into world units, so the start platform at
		// local y -500 sits at world y -2.5.
		Transform canvas = Make<Transform>("Canvas", null, 0f, 0.005f);
		GameObject start = Platform("Platform", canvas, -500f);
		CameraController camera = Make<CameraController>("Main Camera", null);
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.circleToFollow = start.transform;
		// The ball is a child of the start platform's Rotator, 140 local units from its centre, so
		// it turns with that Rotator.
		player = Make<Player>("Ball", start.transform.GetChild(0), 140f);
		player.gameObject.AddComponent<Rigidbody2D>();
		player.gameObject.AddComponent<Collider2D>().radius = 20f;
		player.canvasParent = canvas;
		player.mainCamera = camera.gameObject;
		player.currentCircle = start;
		player.movementSpeed = 1500f;
		player.progressSlider = Make<Slider>("Progress", canvas).gameObject;
		Make<Transform>("Ball End", player.progressSlider.transform).gameObject.SetActive(false);
		player.currentLevelText = Make<Text>("Level", canvas).gameObject;
		player.currentScoreText = Make<Text>("Score", canvas).gameObject;
		player.bestScoreText = Make<Text>("Best", canvas).gameObject;
		player.gameOverPopUp = Make<Transform>("Game Over", canvas).gameObject;
		player.levelCompletedPopUp = Make<Transform>("Level Completed", canvas).gameObject;
		player.gameOverPopUp.SetActive(false);
		player.levelCompletedPopUp.SetActive(false);
		player.background = Make<Image>("Background", canvas).gameObject;
		player.backgroundSprites = new[] { new Sprite(), new Sprite(), new Sprite() };

		// The inactive Prefabs parent keeps the templates out of every frame's updates and
		// collisions. Instantiate copies have no parent and keep the root's own active flag, so
		// they are live.
		Transform prefabs = Make<Transform>("Prefabs", null);
		prefabs.gameObject.SetActive(false);
		GameObject moving = Platform("Moving Platform", prefabs, 0f);
		moving.AddComponent<MoveCircle>();
		player.circlePlatformPrefabs = new[] { Platform("Platform", prefabs, 0f), moving };
		Transform line = Make<Transform>("Dotted Line", prefabs);
		line.Rotate(0f, 0f, 90f);
		Make<MoveSpikes>("Spike", line).gameObject.AddComponent<Collider2D>().radius = 40f;
		line.GetChild(0).gameObject.tag = "Spike";
		player.dottedLinePrefabs = new[] { line.gameObject };
	}

	// root -> turning Rotator -> circle
	static GameObject Platform(string name, Transform parent, float y)
	{
		Transform root = Make<Transform>(name, parent, y, 0.6f);
		Make<Rotator>("Rotator", root).canRotate = true;
		Collider2D circle = Make<Collider2D>("Circle", root.GetChild(0), 0f, 0.8f);
		circle.radius = 150f;
		circle.gameObject.tag = "Circle";
		return root.gameObject;
	}

	/// <summary>
	/// Sets the parent first and then the local place and scale, so y and scale are relative to the
	/// parent. Every object already has a Transform, so Make&lt;Transform&gt; returns that one
	/// rather than adding another.
	/// </summary>
	static T Make<T>(string name, Transform parent, float y = 0f, float scale = 1f) where T : Component, new()
	{
		GameObject made = new GameObject(name);
		made.transform.SetParent(parent);
		made.transform.localPosition = new Vector3(0f, y, 0f);
		made.transform.localScale = new Vector3(scale, scale, scale);
		return made.GetComponent<T>() ?? made.AddComponent<T>();
	}
}
