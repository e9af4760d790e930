/*
 * Moves the camera to frame the players on the terrain given through SetTerrain. Each physics step
 * it predicts player positions from their velocity, clamps them into the playing field and adds
 * the field centre. From these points it builds bounds and an average. The camera turns toward the
 * average and smooth-damps to it plus an offset, lerped between minOffset and maxOffset by the
 * group's size relative to the field. With no players it only looks at centerPoint.
 */
using System.Collections.Generic;
using UnityEngine;


public class CameraController : Photon.PunBehaviour {

	Vector3 offset;
	public Vector3 maxOffset;
	public Vector3 minOffset;

	Camera MainCam;

	public TerrainManager terrain;
	public bool isTerrainActive;

	Bounds playingFieldBounds;
	float maxBoundsSize;

	[Tooltip("Time to reach new position in seconds")]
	public float speed = 2f;
	[Tooltip("Factor of rotation change per frame")]
	public float rotateSpeed = 0.2f;
	public Vector3 centerPoint = Vector3.zero;
	public float playersSpeedPredictionRatio = 0.4f;

	Vector3 playersCenter;

	void Start() {
		MainCam = Camera.main;
		
	}


	void CalculatePlayingFieldBounds()
	{
		playingFieldBounds = terrain.playingFieldBounds;
		maxBoundsSize = Mathf.Max(playingFieldBounds.size.x, playingFieldBounds.size.z);
	}

	/// <summary>
	/// Call this before FixedUpdate can do anything: it fills the field bounds that the clamping
	/// and the size ratio rely on.
	/// </summary>
	public void SetTerrain(TerrainManager terrain)
	{
		this.terrain = terrain;
		CalculatePlayingFieldBounds();
		isTerrainActive = true;
	}

	Vector3 currentVelocity;


	void FixedUpdate()
	{
		if (isTerrainActive)
		{
			if (PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList.Count != 0)
			{
			Bounds groupBounds = CalculatePlayersGroupBounds();

			Vector3 targetPosition = playersCenter;
			SetRotation(targetPosition);
			Vector3 size = groupBounds.size;

			float distanceRatio = GetPlayersDistanceRatio(groupBounds);

			offset = Vector3.Lerp(minOffset, maxOffset, distanceRatio);
			targetPosition += offset;

			transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref currentVelocity, speed);
			}
			else 
			{
				MainCam.transform.LookAt(centerPoint);
			}
		}
		
	}
		
	/// <summary>
	/// The group's x size is divided by the aspect and its z size multiplied by it, then the extent
	/// lengths are compared. A group the size of the field gives 1, and Lerp clamps larger values
	/// to maxOffset.
	/// </summary>
	float GetPlayersDistanceRatio(Bounds playersGroupBounds)
	{
		Bounds tempBounds = playersGroupBounds;
		tempBounds.size = new Vector3(tempBounds.size.x / Camera.main.aspect, tempBounds.size.y, tempBounds.size.z * Camera.main.aspect);
		float distanceRatio = tempBounds.extents.magnitude / playingFieldBounds.extents.magnitude;
		return distanceRatio;
	}

	void SetRotation(Vector3 targetPosition)
	{
		// The look point shares the camera's own x, so the direction has no sideways part and
		// mostly changes pitch, which is then clamped to 0 to 90 degrees.
		Quaternion targetRotation = Quaternion.LookRotation(new Vector3(transform.position.x, targetPosition.y, targetPosition.z) - transform.position);
		Vector3 target = targetRotation.eulerAngles;
		target.x = Mathf.Clamp(target.x, 0f, 90);
		targetRotation = Quaternion.Euler(target);

		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotateSpeed * Time.deltaTime);
	}

	Bounds CalculatePlayersGroupBounds()
	{
		if (PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList.Count == 0)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		List<Vector3> playerPositions = GetClampedPlayersPositions(PredictPlayerMovement());
		// The field centre is in the list, so it pulls the average and the bounds toward itself; a
		// single player yields the midpoint between player and centre.
		playersCenter = playerPositions[0];
		Bounds groupBounds = new Bounds(playerPositions[0], Vector3.zero);
		for (int i = 1; i < playerPositions.Count; i++) 
		{
			groupBounds.Encapsulate(playerPositions[i]);
			playersCenter += playerPositions[i];
		}
		playersCenter /= playerPositions.Count;

		return groupBounds;
	}

	List<Vector3> GetClampedPlayersPositions(List<Vector3> playerPositions)
	{
		List<Vector3> clampedPositions = new List<Vector3>();
		for (int i = 0; i < playerPositions.Count; i++)
		{
			Vector3 positionTemp = playerPositions[i];
			if(!playingFieldBounds.Contains(positionTemp))
				ClampToPlayingField(ref positionTemp);
			clampedPositions.Add(positionTemp);
		}
		clampedPositions.Add(playingFieldBounds.center);
		return clampedPositions;
	}

	void ClampToPlayingField(ref Vector3 position)
	{
		position.x = Mathf.Clamp(position.x, playingFieldBounds.min.x, playingFieldBounds.max.x);
		position.y = Mathf.Clamp(position.y, playingFieldBounds.min.y, playingFieldBounds.max.y);
		position.z = Mathf.Clamp(position.z, playingFieldBounds.min.z, playingFieldBounds.max.z);
	}

	List<Vector3> PredictPlayerMovement()
	{
		List<Vector3> playerPositions = new List<Vector3>();
		foreach (PlayerManager player in PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList)
		{
			playerPositions.Add(player.transform.position);
			// Adds velocity times playersSpeedPredictionRatio, so at 0.4 a player moving 5 units
			// per second counts as 2 units ahead.
			playerPositions[playerPositions.Count - 1] += player.GetComponent<Rigidbody>().velocity * playersSpeedPredictionRatio;
		}
		return playerPositions;
	}
}
