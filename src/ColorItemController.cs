/*
 * A chest item that carries a color: SetColor tints colorObject from ColorManager's table. A click
 * marks the item clicked and destroys it a second later, which fires the base destroy callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorItemController : ChestItemController
{
	public float moveDuration = 0f;

	public GameObject colorObject;

	public Vector3 contentsTravelBendPosition = Vector3.up;
	private Transform target = null;

	public void SetColor(string colorId)
	{
		// The dictionary lookup throws if colorId is not among the loaded colors.
		colorObject.GetComponent<Renderer>().material.color = ColorManager.indexedColors[colorId];
	}

	private void OnMouseDown()
	{
		if (target != null)
		{
			// Runs only when a target is set, and moves colorObject along a curve to it.
			StartCoroutine(MoveContentsTowardsTarget());
		}

		base.OnMouseDown();

		DestroyObject();
	}

	private IEnumerator MoveContentsTowardsTarget()
	{
		var startingPosition = transform.position;

		var startTime = Time.time;

		while (colorObject.transform.position != target.transform.position)
		{
			float t = (Time.time - startTime) / moveDuration;
			t = MovementHelper.InEase(t, 2);

			colorObject.transform.position = MovementHelper.GetSquareBezierPosition(startingPosition,
				contentsTravelBendPosition, target.position, t);
			yield return new WaitForEndOfFrame();
		}
	}

	private void DestroyObject()
	{
		Destroy(gameObject, 1.0f);
	}
}
