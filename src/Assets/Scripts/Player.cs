/*
 * Runs one level: the player rides a rotating circle, launches on tap along its up direction, and
 * lands on the next circle's trigger. Awake restores the level, scores and the level's background
 * from PlayerPrefs and sizes the level, and Start spawns the first two circles above the current
 * one. Each landing scores, reattaches the player to the hit circle, points CameraController at it
 * and spawns one more circle, sometimes with a spike line, until numberOfCirclesForLevel exist.
 * Leaving the bounds or touching a spike calls GameOver; a full progress slider saves the next
 * level and shows the completion popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
	public GameObject currentScoreText;
	public GameObject bestScoreText;
	public GameObject background;
	public Sprite[] backgroundSprites;

	public GameObject currentLevelText;

	public GameObject[] dottedLinePrefabs;

	public int currentLevel;
	public int numberOfCirclesForLevel;
	private float addToSlider;
	private int currentNumberOfCircles;
	public GameObject progressSlider;
	public GameObject[] circlePlatformPrefabs;
	public Transform canvasParent;

	public float movementSpeed;
	public GameObject mainCamera;

	private bool isFlying;
	public float correctDistance;
	public GameObject currentCircle;

	private int maxCirclesToGet;

	public int bestScore;
	public int currentScore;
	private float originalCircleScale = 0.8f;

	public bool gameIsOver;

	public GameObject gameOverPopUp;
	public GameObject levelCompletedPopUp;
	void Awake()
	{
		Application.targetFrameRate = 60;
		if (PlayerPrefs.HasKey("Current Level"))
		{
			currentLevel = PlayerPrefs.GetInt("Current Level");
		}
		else
		{
			currentLevel = 1;
			PlayerPrefs.SetInt("Current Level", currentLevel);
		}

		if (PlayerPrefs.HasKey("Best Score"))
		{
			bestScore = PlayerPrefs.GetInt("Best Score");
		}
		else
		{
			bestScore = 0;
			PlayerPrefs.SetInt("Best Score", bestScore);
		}

		if (PlayerPrefs.HasKey("Current Score"))
		{
			currentScore = PlayerPrefs.GetInt("Current Score");
		}
		else
		{
			currentScore = 0;
			PlayerPrefs.SetInt("Current Score", currentScore);
		}

		// Saving the background index per level keeps the same sprite when that level is retried;
		// the int Random.Range excludes its upper bound, so the index stays in range.
		if (!PlayerPrefs.HasKey("Background" + currentLevel))
		{
			int randomBack = Random.Range(0, backgroundSprites.Length);
			PlayerPrefs.SetInt("Background" + currentLevel, randomBack);
		}
		background.GetComponent<Image>().sprite = backgroundSprites[PlayerPrefs.GetInt("Background" + currentLevel)];

		// Level 1 needs 3 circles, so each landing adds 1/3 to the slider.
		numberOfCirclesForLevel = currentLevel + 2;

		progressSlider.GetComponent<Slider>().value = 0f;
		addToSlider = 1f / numberOfCirclesForLevel;

		// Only the first currentLevel prefabs can be picked, capped at the array size; at level 2
		// the pick is index 0 or 1.
		maxCirclesToGet = currentLevel;
		if (maxCirclesToGet > circlePlatformPrefabs.Length)
		{
			maxCirclesToGet = circlePlatformPrefabs.Length;
		}

		currentLevelText.GetComponent<Text>().text = "Level " + currentLevel;
		currentScoreText.GetComponent<Text>().text = currentScore.ToString();
		bestScoreText.GetComponent<Text>().text = bestScore.ToString();
	}

	void Start()
	{
		// Landing distance from the circle's first child, reused in OnTriggerEnter2D to seat the
		// player on each new circle.
		correctDistance = (transform.localPosition - transform.parent.GetChild(0).localPosition).magnitude;

		float ratio = 1f;
		if (currentLevel > 10)
		{
			// Difficulty multiplier: 1 up to level 10, 1.1 at level 11, 1.2 at 12, capped at 1.25
			// from 13 on.
			ratio = (currentLevel - 10) / 10f + 1f;
			if (ratio > 1.25f)
			{
				ratio = 1.25f;
			}
		}

		GameObject circlePlatform = Instantiate(circlePlatformPrefabs[Random.Range(0, maxCirclesToGet)],
			Vector3.zero, Quaternion.identity);
		circlePlatform.transform.SetParent(canvasParent);

		// The first circle goes 1000 above the current one and the second 1900 above, each at a
		// random x from -300 to 299.
		circlePlatform.transform.localPosition = new Vector3(Random.Range(-300, 300),
			currentCircle.transform.localPosition.y + 1000f, currentCircle.transform.localPosition.z);
		circlePlatform.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		circlePlatform.GetComponentInChildren<Rotator>().SetSpeed(Random.Range(80f * ratio, 151f * ratio));
		// Moving variants are recognised only by name, and a clone keeps its prefab's name as a
		// prefix.
		if (circlePlatform.name.Contains("Moving"))
		{
			circlePlatform.GetComponent<MoveCircle>().SetSpeed(Random.Range(100f * ratio, 200f * ratio));
		}

		GameObject circlePlatform2 = Instantiate(circlePlatformPrefabs[Random.Range(0, maxCirclesToGet)],
			Vector3.zero, Quaternion.identity);
		circlePlatform2.transform.SetParent(canvasParent);

		circlePlatform2.transform.localPosition = new Vector3(Random.Range(-300, 300),
			currentCircle.transform.localPosition.y + 1900f, currentCircle.transform.localPosition.z);
		circlePlatform2.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		circlePlatform2.GetComponentInChildren<Rotator>().SetSpeed(Random.Range(80f * ratio, 151f * ratio));
		if (circlePlatform2.name.Contains("Moving"))
		{
			circlePlatform2.GetComponent<MoveCircle>().SetSpeed(Random.Range(100f * ratio, 200f * ratio));
		}

		// Counts spawned circles against numberOfCirclesForLevel; the starting circle is not
		// included.
		currentNumberOfCircles = 2;
	}

	void Update()
	{
		if (!gameIsOver)
		{
			// Out of bounds means local x beyond ±1000, or the player 7 world units above or below
			// the camera.
			if (transform.localPosition.x >= 1000 || transform.localPosition.x <= -1000
												  || Mathf.Abs(transform.position.y - mainCamera.transform.position.y) >= 7f)
			{
				GameOver();
			}
		}

		if (Input.GetMouseButtonDown(0) && !isFlying && !gameIsOver)
		{
			// Freeing the constraints and unparenting stops the player turning with the circle;
			// isFlying blocks another launch until the next landing.
			gameObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
			isFlying = true;
			transform.SetParent(canvasParent);
		}

		if (isFlying)
		{
			// Flight follows the up direction held at launch, which points outward from the circle
			// it left.
			transform.localPosition += transform.up * Time.deltaTime * movementSpeed;
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Circle" && isFlying)
		{
			isFlying = false;
			currentScore += Random.Range(24, 33);
			PlayerPrefs.SetInt("Current Score", currentScore);
			currentScoreText.GetComponent<Text>().text = currentScore.ToString();

			if (bestScore < currentScore)
			{
				bestScore = currentScore;
				PlayerPrefs.SetInt("Best Score", bestScore);
				bestScoreText.GetComponent<Text>().text = bestScore.ToString();
			}

			// The collider's grandparent is the circle root; pointing up from its centre toward
			// the player makes the next launch go outward.
			transform.up = -(collision.gameObject.transform.parent.transform.parent.transform.localPosition - transform.localPosition);

			mainCamera.GetComponent<CameraController>().CameraCanMove(true,
				collision.gameObject.transform.parent.transform.parent.transform);

			currentCircle = collision.gameObject.transform.parent.transform.parent.gameObject;
			transform.SetParent(collision.gameObject.transform.parent);
			Vector3 tempCorrectDirection = transform.localPosition - transform.parent.GetChild(0).localPosition;
			// Seats the player at correctDistance scaled by the circle's size: with the first
			// child at scale 0.4, modifier is 2 and the distance is halved.
			float modifier = originalCircleScale / transform.parent.GetChild(0).localScale.x;

			transform.localPosition = tempCorrectDirection.normalized * correctDistance / modifier;


			collision.gameObject.transform.parent
				.GetComponent<Rotator>().ChangeRotateAvailability(true);
			if (currentNumberOfCircles < numberOfCirclesForLevel)
			{
				GameObject circlePlatform = Instantiate(circlePlatformPrefabs[Random.Range(0, maxCirclesToGet)],
					Vector3.zero, Quaternion.identity);
				circlePlatform.transform.SetParent(canvasParent);

				// Placing it 1900 above the landed circle puts it 900 beyond the circle already
				// waiting.
				circlePlatform.transform.localPosition = new Vector3(Random.Range(-300, 300),
					currentCircle.transform.localPosition.y + 1900f,
					currentCircle.transform.localPosition.z);
				circlePlatform.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
				float ratio = 1f;
				if (currentLevel > 10)
				{
					ratio = (currentLevel - 10) / 10f + 1f;
					if (ratio > 1.25f)
					{
						ratio = 1.25f;
					}
				}

				circlePlatform.GetComponentInChildren<Rotator>().SetSpeed(Random.Range(80f * ratio, 151f * ratio));
				if (circlePlatform.name.Contains("Moving"))
				{
					circlePlatform.GetComponent<MoveCircle>().SetSpeed(Random.Range(100f * ratio, 200f * ratio));
				}

				currentNumberOfCircles += 1;

				// From level 3 a spike line appears with chance 1 in chanceOfOthersToShow: 1/8 at
				// levels 3 to 7, falling to 1/3 from level 33.
				if (currentLevel >= 3)
				{
					int chanceOfOthersToShow = 8;
					if (currentLevel >= 3 && currentLevel < 8)
					{
						chanceOfOthersToShow = 8;
					}

					if (currentLevel >= 8 && currentLevel < 13)
					{
						chanceOfOthersToShow = 7;
					}

					if (currentLevel >= 13 && currentLevel < 18)
					{
						chanceOfOthersToShow = 6;
					}

					if (currentLevel >= 18 && currentLevel < 23)
					{
						chanceOfOthersToShow = 5;
					}

					if (currentLevel >= 23 && currentLevel < 28)
					{
						chanceOfOthersToShow = 5;
					}

					if (currentLevel >= 28 && currentLevel < 33)
					{
						chanceOfOthersToShow = 4;
					}

					if (currentLevel >= 33)
					{
						chanceOfOthersToShow = 3;
					}

					if (Random.Range(0, chanceOfOthersToShow) == 0)
					{
						GameObject dottedLine = dottedLinePrefabs[Random.Range(0, dottedLinePrefabs.Length)];
						GameObject dottedLineInstantiate = Instantiate(dottedLine, Vector3.zero, dottedLine.transform.rotation);
						dottedLineInstantiate.transform.SetParent(canvasParent);

						// The spike line sits 450 above the landed circle, in the gap before the
						// next one.
						dottedLineInstantiate.transform.localPosition =
							new Vector3(Random.Range(-300, 300), currentCircle.transform.localPosition.y + 450f,
								currentCircle.transform.localPosition.z);
						dottedLineInstantiate.transform.localScale = new Vector3(1f, 1f, 1f);
						dottedLineInstantiate.GetComponentInChildren<MoveSpikes>().SetSpeed(Random.Range(230, 400));
					}
				}
			}

			// After numberOfCirclesForLevel landings the slider reaches about 1; the 0.99
			// threshold absorbs float rounding, since 3 × 0.333… can fall just under 1.
			progressSlider.GetComponent<Slider>().value += addToSlider;
			if (progressSlider.GetComponent<Slider>().value >= 0.99f)
			{
				progressSlider.transform.Find("Ball End").gameObject.SetActive(true);
				currentLevel += 1;
				PlayerPrefs.SetInt("Current Level", currentLevel);
				
				// The coroutine sets gameIsOver at once, which stops input and the bounds checks,
				// then shows the popup after half a second.
				StartCoroutine(LoadMyNextLevel());
			}
		}

		if (collision.gameObject.tag == "Spike")
		{
			GameOver();
		}
	}

	void GameOver()
	{
		gameOverPopUp.SetActive(true);
		// The current score is reset and saved, but the level is kept, so a retry replays the same
		// level.
		currentScore = 0;
		gameIsOver = true;
		mainCamera.GetComponent<CameraController>().SetCanMove(false);
		PlayerPrefs.SetInt("Current Score", currentScore);

		transform.SetParent(canvasParent);
		transform.localPosition = new Vector3(3000f, 3000f, 0f);
		isFlying = false;
	}

	public void RetryOrNextLevelTapped()
	{
		// Retry and next level both reload scene 1; the saved Current Level decides which level it
		// runs.
		SceneManager.LoadScene(1);
	}

	IEnumerator LoadMyNextLevel()
	{
		gameIsOver = true;
		yield return new WaitForSeconds(.5f);
		levelCompletedPopUp.SetActive(true);
	}
}
