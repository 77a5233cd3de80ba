/*
 * Spins its object about z while canRotate is set; SetSpeed stores the speed with a random sign,
 * picking either direction.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	public float speed = 100f;
	public bool canRotate;
	void Update()
	{
		if (canRotate)
		{
			transform.Rotate(0f, 0f, speed * Time.deltaTime);
		}
	}

	public void ChangeRotateAvailability(bool canRotate)
	{
		this.canRotate = canRotate;
	}

	public void SetSpeed(float newSpeed)
	{
		speed = newSpeed;

		if (Random.Range(0, 2) == 0)
		{
			speed *= -1f;
		}
		
	}
}
