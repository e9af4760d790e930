/*
 * Places an arrow marker over the parent object and points it along the local player's movement
 * vector. The marker rests on the highest ground that four downward raycasts find around the
 * parent. Each frame, Update gets that height from GetSpawnHeight, which resets the blob shadow's
 * visibility flag; GetHitPosition clears the flag again when a ray misses. Meanwhile the
 * BackNForth coroutine moves CurrentDistanceRatio up and down, pushing the arrow model out and
 * back along the movement vector.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ArrowIndicator : MonoBehaviour 
{

	public Vector3 parentOffset;
	public float MoveSpeed = 1.5f;
	public float CurrentDistanceRatio = 1f;
	public float maxDistance = 5f;
	public GameObject parent;
	public LayerMask layerMask;
	public float lerpSpeed = 5f;
	public float visibilityLerpSpeed = 3f;

	public GameObject arrowObject;
	public BlobShadow blobShadow;

	void Start() 
	{
		StartCoroutine(BackNForth());
		parent = transform.parent.gameObject;
		transform.DOScale(1f, 1f);
		blobShadow._parent = parent.transform;
	}
	
	void Update ()
	{
		float spawnHeight = GetSpawnHeight();
		if(spawnHeight != 1000f) 
		{
			if(transform.position.y != 1000f)
			{
				spawnHeight += 0.14f;
			}
		}
		// The marker snaps straight to the new height, except when it is above 100 and the target
		// is lower; then it eases down at lerpSpeed per second.
		if (!(transform.position.y > 100 && spawnHeight < transform.position.y))
			transform.position = new Vector3(parent.transform.position.x, spawnHeight, parent.transform.position.z);
		else
			transform.position = new Vector3(parent.transform.position.x, Mathf.Lerp(transform.position.y, spawnHeight, lerpSpeed * Time.deltaTime), parent.transform.position.z);

        // The yaw is the player's heading plus the signed angle from the player's forward to
        // movementVector about world up, which gives the heading of movementVector itself.
        transform.eulerAngles = new Vector3(0, PlayerManager.LocalPlayerInstance.transform.eulerAngles.y + Vector3.SignedAngle(PlayerManager.LocalPlayerInstance.transform.forward ,PlayerManager.LocalPlayerManagerInstance.movementVector, Vector3.up), 0);

        arrowObject.transform.position = transform.parent.position + PlayerManager.LocalPlayerManagerInstance.movementVector * CurrentDistanceRatio;
	}

	float GetSpawnHeight() 
	{
		blobShadow.shouldBeVisible = true;
		float range = 1f;
		// The four samples start 0.3 above the parent at diagonal corners one unit out on x and z,
		// so the marker sits on the highest nearby ground.
		Vector3[] spawnPositions =  
			{
				parent.transform.position + Vector3.up * 0.3f + -Vector3.right * range + Vector3.forward * range,
				parent.transform.position + Vector3.up * 0.3f + Vector3.right * range + Vector3.forward * range,
				parent.transform.position + Vector3.up * 0.3f + Vector3.right * range + -Vector3.forward * range,
				parent.transform.position + Vector3.up * 0.3f + -Vector3.right * range + -Vector3.forward * range
			};

		float tempYPosition = float.MinValue;
		float index = 0;
		for (int i = 0; i < spawnPositions.Length; i++)
		{
			Ray ray = new Ray(spawnPositions[i], Vector3.down);
			Vector3 hitPosition = GetHitPosition(ray);
			if (hitPosition.y > tempYPosition)
			{
				tempYPosition = hitPosition.y;
				index = i;
			}
		}
		if(tempYPosition == float.MinValue)
		{
			return parent.transform.position.y + parentOffset.y;
		}
		return tempYPosition;
	}

	Vector3 GetHitPosition(Ray ray)
	{
        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, layerMask))
        {
            return hit.point + parentOffset;
        }
        blobShadow.shouldBeVisible = false;
		return new Vector3(0, float.MinValue, 0);
	}

	IEnumerator BackNForth()
	{
		while(true)
		{
			while(CurrentDistanceRatio < 0.75f) 
			{
				CurrentDistanceRatio += 0.02f;
				yield return null;
			}
			while(CurrentDistanceRatio > 0.35f) 
			{
				CurrentDistanceRatio -= 0.015f;
				yield return null;
			}
		}
	}
}
