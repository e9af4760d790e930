/*
 * Charged dash for a player. While charging, StartExecution places the indicator at the target and
 * grows Distance and Speed. Execute clears velocity, hides the indicator, starts the cooldown and
 * sends the target, speed and distance to all clients. Each client then moves the player in
 * FixedUpdate while the Owner is in the dashing state. Reaching the target calls InterruptDash,
 * which returns the player to idle, resets the charged values and unlocks input.
 */
using System.Collections;
using CommandPattern;
using DG.Tweening;
using Photon;
using UnityEngine;

public class dashAbility : PunBehaviour
{
    #region public_fields
    public float MinDistance, MinSpeed, MaxDistance;
    public float DistanceAddingStep, SpeedAddingStep;
    public float CooldownDuration;

    public GameObject DashIndicator;

    public PlayerManager Owner;
    #endregion

    #region private_fields
    private Vector3 startPos, endPos;
    private float Distance, Speed, currentDistanceFactor;
    private bool isDashing, _isAvailable;
    #endregion

    public bool isAvailable
    {
        get { return _isAvailable; }
        private set { _isAvailable = value; }
    }

    void Awake()
    {
        isDashing = false;
        isAvailable = true;
        Speed = MinSpeed;
        Distance = MinDistance;
    }

    private void FixedUpdate()
    {
        if (Owner.playerState == PlayerManager.PlayerState.isDashing)
        {
            PerformDash(endPos);
        }
    }

	void PerformDash(Vector3 Destination)
    {
          // Progress from 0 at the start to 1 at the destination, assuming the distance from start
          // equals Distance; a player farther away than that counts as at the start.
          currentDistanceFactor = Mathf.Clamp01((Distance - Vector3.Distance(transform.position, Destination)) / Distance);
          // The step is 0.1 plus a sine term that is zero at the start and end and peaks halfway.
          // At factor 0.5 the step is 0.1 + Speed × deltaTime.
          transform.position = Vector3.MoveTowards(transform.position, Destination, 0.1f + Mathf.Sin(currentDistanceFactor * Mathf.PI) * Speed * Time.deltaTime);
        // MoveTowards returns the destination exactly once the step reaches it, so this equality
        // test does end the dash.
        if (transform.position == Destination)
            InterruptDash();
    }

    void SetEndPosition()
    {
        startPos = transform.position;
        endPos = startPos + transform.forward * Distance;
    }

    public void StartExecution()
    {
        DashIndicator.SetActive(true);
        SetEndPosition();
        DashIndicator.transform.position = new Vector3(endPos.x, transform.position.y, endPos.z);

        // The limit is checked before growing, so Distance can exceed MaxDistance by one step.
        if (Distance <= MaxDistance)
        {
            // Scaled by deltaTime, so when called once per frame the growth is per second of
            // charging.
            Distance += DistanceAddingStep * Time.deltaTime;
            Speed += SpeedAddingStep * Time.deltaTime;
        }

    }

    public void Execute()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        DashIndicator.SetActive(false);
        StartCoroutine(Cooldown(CooldownDuration));
        // The target keeps the player's current height, so the dash stays level.
        photonView.RPC("_RPC_PerformDash", PhotonTargets.All, new Vector3(endPos.x, transform.position.y, endPos.z), Speed, Distance);
    }

	[PunRPC]
    public void InterruptDash()
    {
        Owner.playerState = PlayerManager.PlayerState.isIdle;
        Owner.m_Rigidbody.velocity = Vector3.zero;
        endPos = Vector3.zero;

        Distance = MinDistance;
        Speed = MinSpeed;
        InputHandler.Instance.isUnlocked = true;
    }

    [PunRPC]
    public void _RPC_PerformDash(Vector3 _endPos, float _Speed, float _Distance)
    {
        Owner.playerState = PlayerManager.PlayerState.isDashing;
        endPos = _endPos;
        Speed = _Speed;
        Distance = _Distance;
    }

    IEnumerator Cooldown(float Duration)
    {
        // isAvailable is false for CooldownDuration seconds after each Execute.
        isAvailable = false;
        yield return new WaitForSeconds(Duration);
        isAvailable = true;
	}
}
