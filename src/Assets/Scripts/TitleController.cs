/*
 * Title screen: locks 60 fps, shows the saved best score (0 if never stored), and loads scene
 * index 1 on play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleController : MonoBehaviour
{

	public GameObject bestScoreText;
	void Awake()
	{
		Application.targetFrameRate = 60;
	}
	void Start()
	{
		bestScoreText.GetComponent<Text>().text = PlayerPrefs.GetInt("Best Score").ToString();
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void PlayButtonPressed()
	{
		SceneManager.LoadScene(1);
	}
}
