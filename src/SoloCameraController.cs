/*
 * Keeps the camera framing every player. Each frame it predicts where the players are heading,
 * clamps those points to the playing field, and smoothly moves the camera toward a spot backed off
 * along its starting view direction. The spread of the points sets how far back the camera sits,
 * between minDistance and maxDistance. SetTerrain must be called to supply the playing-field
 * bounds; until then they are a zero-size box at the origin and every point clamps there.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoloCameraController : MonoBehaviour
{
    public float maxDistance;
    public float minDistance;
    public float minPlayersDistance;
    public float maxPlayersDistance;
    [Tooltip("Time required to reach new position.")]
    public float smoothTime;
    public TerrainManager terrain;
    public float positionZCompensation = -2.0f;
    public float playersSpeedPredictionRatio = 0.4f;

    private Bounds playingFieldBounds;
    /// <summary>
    /// Captured once in Start, so the camera keeps backing off along its initial view direction
    /// even if it is rotated later.
    /// </summary>
    private Quaternion startingLookAngle;
    private Vector3 currentVelocity;
    private Vector3 playersCenter;
    private Bounds playersBounds;
    private bool isTerrainActive = false;

    private void Start()
    {
        startingLookAngle = transform.rotation;
        // Snaps on the first frame so the smoothing in Update starts from the right place.
        transform.position = GetCameraTargetPosition();
    }

    private void Update()
    {
        transform.position = Vector3.SmoothDamp(transform.position, GetCameraTargetPosition(), ref currentVelocity, smoothTime);
    }

    private void CalculatePlayingFieldBounds()
    {
        playingFieldBounds = terrain.playingFieldBounds;
    }

    public void SetTerrain(TerrainManager terrain)
    {
        this.terrain = terrain;
        CalculatePlayingFieldBounds();
        isTerrainActive = true;
    }

    private Vector3 GetCameraTargetPosition()
    {
        Vector3 direction = startingLookAngle * Vector3.forward;
        CalculatePlayersGroupBounds();

        float distanceRatio = GetDistanceRatio();
        // The offset grows with the spread: at ratio 0.5 and the default -2, it is -1.
        float zCompensationValue = positionZCompensation * distanceRatio;

        // The world-space offset is passed through InverseTransformVector before being added to
        // the world-space center.
        Vector3 camCompensation = transform.InverseTransformVector(new Vector3(0.0f, 0.0f, zCompensationValue));
        return playersCenter + camCompensation - direction * GetScaledDistance();
    }

    private float GetScaledDistance()
    {
        return minDistance + (maxDistance - minDistance) * GetDistanceRatio();
    }

    private float GetDistanceRatio()
    {
        float playersDistance = playersBounds.extents.magnitude;
        // Maps the half-diagonal of the group linearly onto 0..1. With minPlayersDistance 5 and
        // maxPlayersDistance 15, an extent of 10 gives 0.5, halfway between minDistance and
        // maxDistance; values below 5 or above 15 clamp.
        return Mathf.Clamp01((playersDistance - minPlayersDistance) / (maxPlayersDistance - minPlayersDistance));
    }

    private void CalculatePlayersGroupBounds()
    {
        if (PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList.Count == 0)
        {
            playersBounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        // The list always holds at least the field center, so index 0 exists even with no players.
        List<Vector3> predictedPlayersPositions = GetClampedPlayersPositions(PredictPlayerMovement());

        playersCenter = predictedPlayersPositions[0];

        playersBounds = new Bounds(predictedPlayersPositions[0], Vector3.zero);
        for (int i = 1; i < predictedPlayersPositions.Count; i++)
        {
            playersBounds.Encapsulate(predictedPlayersPositions[i]);
            playersCenter += predictedPlayersPositions[i];
        }
        // The field center counts as one more point: one player at (10,0,0) with the center at the
        // origin gives playersCenter (5,0,0) and an extents magnitude of 5, pulling the camera
        // toward mid-field.
        playersCenter /= predictedPlayersPositions.Count;
    }

    private List<Vector3> GetClampedPlayersPositions(List<Vector3> playerPositions)
    {
        List<Vector3> localClampedPlayersPositions = new List<Vector3>();
        for (int i = 0; i < playerPositions.Count; i++)
        {
            Vector3 playerPosition = playerPositions[i];

            if (!playingFieldBounds.Contains(playerPosition))
            {
                ClampToPlayingField(ref playerPosition);
            }

            localClampedPlayersPositions.Add(playerPosition);
        }

        localClampedPlayersPositions.Add(playingFieldBounds.center);

        return localClampedPlayersPositions;
    }

    private void ClampToPlayingField(ref Vector3 position)
    {
        position.x = Mathf.Clamp(position.x, playingFieldBounds.min.x, playingFieldBounds.max.x);
        position.y = Mathf.Clamp(position.y, playingFieldBounds.min.y, playingFieldBounds.max.y);
        position.z = Mathf.Clamp(position.z, playingFieldBounds.min.z, playingFieldBounds.max.z);
    }

    private List<Vector3> PredictPlayerMovement()
    {
        List<Vector3> playersIntendedPositions = new List<Vector3>();
        foreach (PlayerManager player in PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList)
        {
            if (player != null)
            {
                playersIntendedPositions.Add(player.transform.position);
                // By default each player is led by 0.4 of its velocity, so moving at 10 units per
                // second puts the point 4 units ahead. Each listed player needs a Rigidbody; null
                // entries are skipped.
                playersIntendedPositions[playersIntendedPositions.Count - 1] += player.GetComponent<Rigidbody>().velocity * playersSpeedPredictionRatio;
            }
        }

        return playersIntendedPositions;
    }
}
