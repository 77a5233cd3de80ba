/*
 * Plays the example program's scenes through Program's commands and frame steps, checking level
 * setup, turning and sliding platforms, landings, spikes, misses, retries and level completion.
 * Play points PlayerPrefs at a fresh, empty temporary file before opening, so each test starts
 * from the saved values it passes in. Land finds the next circle above the ball, and Aim waits for
 * the frame where a tap would carry the ball there and then taps. WaitFor steps up to 3000 frames
 * and returns quietly, so the assertion after it is what fails.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Plays the start's own scenes, each test with saved values of its own.
public class GameTests
{
	static Transform Ball => Program.player.transform;

	static string Play(params (string key, int value)[] saved)
	{
		PlayerPrefs.path = Path.GetTempFileName();
		Array.ForEach(saved, pair => PlayerPrefs.SetInt(pair.key, pair.value));
		Program.Open();
		return Program.Command("play");
	}

	static Transform[] Circles() => Engine.objects.Where(o => o.activeInHierarchy && o.tag == "Circle")
		.Select(o => o.transform).OrderBy(c => c.position.y).ToArray();

	/// <summary>
	/// Returns the first live component of type T in creation order, or null. Templates under the
	/// inactive Prefabs parent are passed over.
	/// </summary>
	static T Placed<T>() where T : Component => Engine.objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c?.gameObject.activeInHierarchy == true);

	static float Heading(Vector3 v) => MathF.Atan2(v.y, v.x) * 180f / MathF.PI;

	static void WaitFor(Func<bool> ready)
	{
		for (int frame = 0; frame < 3000; frame++)
		{
			Program.Frames(1);
			if (ready())
				return;
		}
	}

	// Taps when the ball would meet the target where it will be, turned back at the edges of its slide along x.
	static void Aim(Transform target)
	{
		Program.Frames(30);
		// Updates run in creation order. When the Rotator holding the ball comes before it, the
		// Rotator turns speed/60 degrees more on the frame that reads the tap, before the ball's
		// Update runs, so that turn is taken off the aim.
		float turn = Engine.objects.IndexOf(Ball.parent.gameObject) < Engine.objects.IndexOf(Ball.gameObject) ? Ball.parent.GetComponent<Rotator>().speed / 60f : 0f;
		float middle = target.parent.position.x, last = target.position.x, edge = target.GetComponent<MoveSpikes>() != null ? 3f : 1.5f;
		WaitFor(() =>
		{
			Vector3 to = target.position - Ball.position;
			// end is where the target's offset from the slide middle will be when the ball
			// arrives. It is the target's last per-frame move times 60, times the distance, taking
			// the ball to cover 7.5 world units a second.
			float x = target.position.x - middle, end = x + (target.position.x - last) * 60f * to.magnitude / 7.5f;
			// A prediction past the edge is mirrored back. With edge 1.5 and end 2.0 the target is
			// taken as 1.0, so to.x moves by 1.0 minus x.
			to.x += Math.Clamp(end, -edge, edge) * 2f - end - x;
			last = target.position.x;
			float error = Heading(to) - Heading(Ball.up) - turn;
			// Wraps the error into -180 to 180 degrees, so 350 becomes -10, and taps when it is
			// within 1.6.
			return Math.Abs((error + 540f) % 360f - 180f) < 1.6f;
		});
		Program.Command("tap");
	}

	static Transform Land()
	{
		// This is the first circle more than one unit above the ball. Its parent is the Rotator
		// the ball should end on, and that Rotator's parent, the platform root, is the one aimed
		// at.
		Transform next = Circles().First(c => c.position.y > Ball.position.y + 1f).parent;
		Aim(next.parent);
		WaitFor(() => Ball.parent == next);
		Assert.Same(next, Ball.parent);
		return next;
	}

	static void Lose()
	{
		// Waits until the ball points almost straight down, so the tap sends it away from the
		// platforms above.
		WaitFor(() => Ball.up.y < -0.99f);
		Program.Command("tap");
		Assert.Contains("[Game Over: retry]", Program.Command("wait 2"));
	}

	[Fact]
	public void TitleShowsTheSavedBestAndPlayOpensTheGame()
	{
		PlayerPrefs.path = Path.GetTempFileName();
		PlayerPrefs.SetInt("Best Score", 42);
		Program.Open();
		Assert.Equal("Best 42   [Play]", Program.Screen());
		Assert.StartsWith("Level 1", Program.Command("play"));
	}

	[Fact]
	public void ALevelStartsFromSavedValuesOrFirstRunDefaultsWithTwoPlatformsAbove()
	{
		Assert.StartsWith("Level 1   Score 0   Best 0   Progress 0.00", Play());
		Assert.True(new[] { "Current Level", "Current Score", "Best Score" }.All(PlayerPrefs.HasKey));
		Assert.Equal(new[] { -2.5f, 2.5f, 7f }, Circles().Select(c => MathF.Round(c.position.y, 2)));
		Assert.StartsWith("Level 4   Score 100   Best 150", Play(("Current Level", 4), ("Current Score", 100), ("Best Score", 150)));
	}

	[Fact]
	public void CirclesTurnAtTheSpeedTheyAreGivenFasterFromLevelEleven()
	{
		Play(("Current Level", 13));
		Transform turning = Circles()[1].parent;
		float speed = turning.GetComponent<Rotator>().speed, angle = turning.rotation.angle;
		Assert.InRange(Math.Abs(speed), 100f, 188.75f);
		Program.Frames(1);
		Assert.Equal(angle + speed / 60f, turning.rotation.angle, 0.01f);
	}

	[Fact]
	public void ALandingScoresSeatsTheBallMovesTheCameraAndPlacesTheNextPlatform()
	{
		Play();
		Transform circle = Land();
		Assert.InRange(Program.player.currentScore, 24, 32);
		Assert.Equal(Program.player.currentScore, PlayerPrefs.GetInt("Best Score"));
		Assert.Contains("Progress 0.33", Program.Command("wait 2"));
		Assert.Equal(140f, Ball.localPosition.magnitude, 0.01f);
		Assert.Equal(circle.position.y + 2.5f, Program.player.mainCamera.transform.position.y, 0.05f);
		Assert.Equal(4, Circles().Length);
	}

	[Fact]
	public void MovingPlatformsSlideAtTheirSpeedAndTurnBackAtTheEdges()
	{
		Play(("Current Level", 2));
		MoveCircle moving;
		while ((moving = Placed<MoveCircle>()) == null)
		{
			Program.player.RetryOrNextLevelTapped();
			Program.Frames(2);
		}
		float step = moving.movementSpeed / 60f, low = 0f, high = 0f;
		for (int frame = 0; frame < 800; frame++)
		{
			float x = moving.transform.localPosition.x;
			Program.Frames(1);
			Assert.Equal(step, Math.Abs(moving.transform.localPosition.x - x), 0.01f);
			(low, high) = (Math.Min(low, x), Math.Max(high, x));
		}
		// A slide may pass 300 by up to one step before MoveCircle turns it back.
		Assert.InRange(low, -300f - step, -300f);
		Assert.InRange(high, 300f, 300f + step);
	}

	[Fact]
	public void SpikeLinesComeBetweenPlatformsAndASpikeEndsTheGame()
	{
		Play(("Current Level", 40));
		MoveSpikes spike = null;
		while (spike == null)
		{
			Land();
			spike = Placed<MoveSpikes>();
		}
		Vector3 placed = spike.transform.position;
		Assert.Equal(Program.player.currentCircle.transform.position.y + 2.25f, placed.y, 0.01f);
		Program.Frames(1);
		Assert.NotEqual(placed.x, spike.transform.position.x);
		Aim(spike.transform);
		WaitFor(() => Program.player.gameIsOver || (Ball.position - spike.transform.position).magnitude < 0.25f);
		Assert.Contains("[Game Over: retry]", Program.Screen());
	}

	[Fact]
	public void AMissEndsTheGameIgnoresTapsAndRetryRestartsTheLevel()
	{
		Play(("Current Level", 2), ("Current Score", 50));
		Lose();
		Assert.Equal(0, PlayerPrefs.GetInt("Current Score"));
		Assert.Contains("Ball (15.00, 15.00)", Program.Command("tap"));
		Assert.StartsWith("Level 2   Score 0", Program.Command("retry"));
	}

	[Fact]
	public void TheLandingThatFillsTheBarCompletesTheLevelWithoutRaisingAHigherBest()
	{
		Play(("Best Score", 1000));
		Land();
		Land();
		Transform circle = Land();
		// Each landing adds a third to the bar, so the third landing fills it and the screen's
		// first line ends with Ball End.
		Assert.EndsWith("Ball End", Program.Screen().Split('\n')[0]);
		Assert.Equal(2, PlayerPrefs.GetInt("Current Level"));
		Assert.Equal(1000, Program.player.bestScore);
		Program.Command("wait 0.5");
		Assert.Contains("[Level Completed: next]", Program.Command("tap"));
		Assert.Same(circle, Ball.parent);
		Assert.StartsWith("Level 2", Program.Command("next"));
	}

	[Fact]
	public void LevelScoresAndTheBackgroundAreKeptAcrossRetriesAndRuns()
	{
		Play();
		string background = "Background " + PlayerPrefs.GetInt("Background1");
		Land();
		int score = Program.player.currentScore;
		Program.Open();
		Assert.StartsWith($"Level 1   Score {score}   Best {score}   Progress 0.00   {background}\n", Program.Command("play"));
		Lose();
		Assert.Contains(background + "\n", Program.Command("retry"));
	}
}
