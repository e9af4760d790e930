/*
 * Keeps this object one unit from its parent toward the camera and turned to face it.
 */
using UnityEngine;

public class CameraFacer: MonoBehaviour 
{
	public Transform parent;

	void Update () 
	{
		transform.LookAt(Camera.main.transform);
		transform.position = Vector3.MoveTowards(parent.position, Camera.main.transform.position, 1f);
		transform.Rotate(transform.right, 180);
	}
}
