using UnityEngine;

public class CameraController : MonoBehaviour
{
	public Vector3 offset;
	bool canMove = true;

	private bool cameraCanMove;

	public Transform circleToFollow;


	private float currentPlayerY;
	// Start is called before the first frame update
	void Start()
	{
		offset = transform.position - circleToFollow.position;  //This line of code makes sure that current distance between player and camera is preserved.		
	}

	// Update is called once per frame
	void Update()
	{

		// The camera only ever moves up; it never follows the circle downward.
		if (canMove && (circleToFollow.position.y + offset.y) > transform.position.y)
			if (cameraCanMove)
			{
				transform.position = Vector3.Lerp(transform.position,
					new Vector3(transform.position.x, (circleToFollow.position.y + offset.y), transform.position.z),
					Time.deltaTime * 5f);//Make the camera and player distance stay as at the beggining.
				// Following stops once the camera reaches the target height, and resumes only when
				// CameraCanMove is called on the next landing.
				if (transform.position.y >= circleToFollow.position.y + offset.y)
				{
					cameraCanMove = false;
				}
			}

	}

	public void SetCanMove(bool c)
	{
		canMove = c;
	}

	/// <summary>
	/// Also swaps the followed circle, so the offset is then measured against the newly landed
	/// circle.
	/// </summary>
	public void CameraCanMove(bool c, Transform circle)
	{
		cameraCanMove = c;
		circleToFollow = circle;
	}
}
