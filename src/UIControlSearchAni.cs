/*
 * Moves the object in a circle around its starting world position, 10 units out, turning clockwise
 * at rotateSpeed degrees per second.
 */
using UnityEngine;

public class UIControlSearchAni : MonoBehaviour
{
	public float rotateSpeed;

	private Vector3 centerPos;

	void Start ()
	{
		centerPos = transform.position;
		transform.localPosition = new Vector3 (transform.localPosition.x + 10, transform.localPosition.y, transform.localPosition.z);

	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.RotateAround (centerPos, Vector3.forward, -rotateSpeed * Time.deltaTime);
		// RotateAround also turns the object itself; resetting the angles keeps it upright as it
		// circles.
		transform.localEulerAngles = Vector3.zero;
	}
}
