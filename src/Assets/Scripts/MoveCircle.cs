/*
 * Slides the object along local x at movementSpeed units a second and reverses once it reaches 300
 * on the side it is heading to.
 */
using UnityEngine;

public class MoveCircle : MonoBehaviour
{
	float direction = 1f;
	public float movementSpeed;

	void Update()
	{
		transform.localPosition += Vector3.right * direction * Time.deltaTime * movementSpeed;
		if (transform.localPosition.x * direction >= 300f)
		{
			direction = -direction;
		}
	}

	public void SetSpeed(float sp)
	{
		movementSpeed = sp;
	}
}
