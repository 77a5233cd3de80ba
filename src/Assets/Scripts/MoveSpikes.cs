/*
 * Bounces its object vertically in local space at movementSpeed units per second, turning around
 * once it passes 600 or -600; Player sets the speed after spawning.
 */
using UnityEngine;

public class MoveSpikes : MonoBehaviour
{
	bool moveUp = true;
	public float movementSpeed;
	void Start()
	{

	}

	void Update()
	{
		if (moveUp)
		{
			transform.localPosition += Vector3.up * Time.deltaTime * movementSpeed;
			if (transform.localPosition.y >= 600f)
			{
				moveUp = false;
			}
		}
		else
		{
			transform.localPosition += Vector3.down * Time.deltaTime * movementSpeed;
			if (transform.localPosition.y <= -600f)
			{
				moveUp = true;
			}
		}
	}

	public void SetSpeed(float sp)
	{
		movementSpeed = sp;
	}

}
