using System.Collections;
using CommandPattern;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// A ram, human or bot. Its owner (the master for bots) runs it forward along transform.forward at
/// currentForwardMovementFactor units per second (dashSpeedFactor times that while the
/// DashCommandReceiver dashes) during a running round; a human's body turns toward movementVector
/// at rotationSpeed degrees per second, a bot's is turned by MoveTo. Knock-backs act on the
/// Rigidbody while the drive is lerped back.
/// </summary>
public class PlayerManager : Photon.PunBehaviour
{
    public enum PlayerState { isIdle, isDashing, isDead }

    public static GameObject LocalPlayerInstance;
    public static PlayerManager LocalPlayerManagerInstance;

    public bool isBot;
    public GameObject HitParticleSystem;
    [SerializeField] float forwardMovementFactor = 4f;
    public float dashSpeedFactor = 2f;
    public float rotationSpeed = 120f;
    public float movementVectorRotationFactor = 3f;
    public float slideDuration = 2f;
    public float respawnDelay = 2f;
    public UnityEvent OnPlayerDied = new UnityEvent();

    public int kills, deaths;
    public float DeathTime = float.MaxValue;
    public string playFabId;
    public bool isDashLocked, isSliding;
    public Vector3 movementVector = Vector3.forward;
    public float currentForwardMovementFactor;

    public Rigidbody m_Rigidbody;
    public DashCommandReceiver dashCommandReceiver;
    public PowerUpManager powerUpManager;
    public PlayerCollisionHandler playerCollisionHandler;
    public PlayerCanvas PlayerCanvas { get; set; }

    PlayerState state;
    bool ready, inBush;
    Vector3 slideDirection;
    Coroutine lerpCoroutine, dashLockCoroutine;

    public float ForwardMovementFactor { get { return forwardMovementFactor; } }
    public Animator animator { get { return dashCommandReceiver.targetAnimator; } }

    /// <summary>
    /// Entering or leaving isDashing (the charged dash) starts or finishes the receiver's dash.
    /// </summary>
    public PlayerState playerState
    {
        get { return state; }
        set
        {
            if (value == PlayerState.isDashing)
                dashCommandReceiver.StartDash();
            else if (state == PlayerState.isDashing)
                dashCommandReceiver.FinishDash(false);
            state = value;
        }
    }

    public bool readyToPlay
    {
        get { return ready || isBot; }
        set { ready = value; }
    }

    public bool IsOverTerrain
    {
        get { return Physics.Raycast(transform.position, Vector3.down, 10f, LayerMask.GetMask("Terrain")); }
    }

    /// <summary>
    /// A ram in a bush hides its model and label from everyone but its own player.
    /// </summary>
    public bool InBush
    {
        get { return inBush; }
        set
        {
            if (inBush == value)
                return;
            inBush = value;
            if (this == LocalPlayerManagerInstance)
                return;
            if (PlayerCanvas != null)
                PlayerCanvas.gameObject.SetActive(!value);
            GetComponent<PlayerModelController>().SetVisibility(!value);
        }
    }

    void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        dashCommandReceiver = GetComponent<DashCommandReceiver>();
        powerUpManager = GetComponent<PowerUpManager>();
        playerCollisionHandler = GetComponent<PlayerCollisionHandler>();
        currentForwardMovementFactor = forwardMovementFactor;

        if (photonView.isMine && !isBot)
        {
            LocalPlayerInstance = gameObject;
            LocalPlayerManagerInstance = this;
        }
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (this == LocalPlayerManagerInstance)
        {
            name = photonView.owner.NickName;
            photonView.RPC("PropagateName", PhotonTargets.Others, name);
            LobbyManager.localPlayerReady.AddListener(OnLocalPlayerReady);
            LobbyManager.localPlayerUnready.AddListener(OnLocalPlayerUnready);

            var modelSwitcher = GetComponent<ModelSwitcher>();
            if (modelSwitcher != null)
                modelSwitcher.ApplyModelConfiguration(PF_PlayerData.currentHornsID, PF_PlayerData.currentFaceID, PF_PlayerData.currentPaletteID);
        }

        GameplayController.Instance.AddPlayer(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        LobbyManager.localPlayerReady.RemoveListener(OnLocalPlayerReady);
        LobbyManager.localPlayerUnready.RemoveListener(OnLocalPlayerUnready);

        if (GameplayController.Instance != null)
            GameplayController.Instance.RemovePlayer(gameObject);
        if (PlayerCanvas != null)
            Destroy(PlayerCanvas.gameObject);
        if (LocalPlayerManagerInstance == this)
        {
            LocalPlayerInstance = null;
            LocalPlayerManagerInstance = null;
        }
    }

    /// <summary>
    /// Each new map starts a lobby whose slots were emptied at the last round's end: every copy
    /// takes its slot again with fresh stats, and the master places its bots, whose BotManager
    /// wakes again to find the new map's escape and elevator.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Launcher" || scene.name == "Lobby" || scene.name == "Transition" || GameplayController.Instance == null)
            return;

        ResetStats();
        Singleton<GameplayCanvasController>.Instance.lobby.TryAddPlayer(photonView.viewID);
        if (isBot && PhotonNetwork.isMasterClient)
            Respawn(true);
        if (isBot)
        {
            GetComponent<BotManager>().enabled = false;
            GetComponent<BotManager>().enabled = true;
        }
    }

    void OnLocalPlayerReady()
    {
        readyToPlay = true;
        photonView.RPC("PropagateReadiness", PhotonTargets.Others, true);
    }

    void OnLocalPlayerUnready()
    {
        readyToPlay = false;
        photonView.RPC("PropagateReadiness", PhotonTargets.Others, false);
    }

    void FixedUpdate()
    {
        if (!photonView.isMine || playerState != PlayerState.isIdle
            || GameplayController.Instance.gameState != GameplayController.GameState.GameRunning)
            return;

        if (isBot)
            movementVector = transform.forward;
        else if (movementVector != Vector3.zero)
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(movementVector), rotationSpeed * Time.fixedDeltaTime);

        float speed = currentForwardMovementFactor * (dashCommandReceiver.isDashing ? dashSpeedFactor : 1f);
        transform.position += (isSliding ? slideDirection : transform.forward) * speed * Time.fixedDeltaTime;
    }

    #region Spawning

    public void Respawn(bool parentToSpawnPoint)
    {
        GameplayController.Instance.photonView.RPC("AssignSpawnPointToPlayer", PhotonTargets.MasterClient, parentToSpawnPoint, photonView.viewID);
    }

    /// <summary>
    /// A ram parented to its spawn point rides with it, kinematic, until ResetParentSpawnPoint.
    /// </summary>
    [PunRPC]
    public void MoveToSpawnPoint(bool parentToSpawnPoint, int spawnIndex)
    {
        Transform spawnPoint = GameplayController.Instance.gameModel.spawnPoints[spawnIndex].transform;
        transform.SetParent(parentToSpawnPoint ? spawnPoint : null);
        if (!parentToSpawnPoint)
            DontDestroyOnLoad(gameObject);
        transform.position = spawnPoint.position;
        transform.rotation = spawnPoint.rotation;
        movementVector = transform.forward;
        m_Rigidbody.isKinematic = parentToSpawnPoint;
        playerState = PlayerState.isIdle;
        DeathTime = float.MaxValue;
        Reset();
    }

    [PunRPC]
    public void ResetParentSpawnPoint()
    {
        transform.SetParent(null);
        DontDestroyOnLoad(gameObject);
        m_Rigidbody.isKinematic = false;
    }

    public void MoveToWinnerPosition(Transform winnerTransform)
    {
        StopAllCoroutines();
        m_Rigidbody.isKinematic = true;
        transform.position = winnerTransform.position;
        transform.rotation = winnerTransform.rotation;
    }

    #endregion

    #region Death and stats

    public void ResetStats()
    {
        kills = 0;
        deaths = 0;
    }

    /// <summary>
    /// Owner side, once per life: every client marks the death and credits the last ram that hit
    /// this one; Ram Royale counts it on every client, deathmatch respawns the ram.
    /// </summary>
    public void Kill()
    {
        if (playerState == PlayerState.isDead)
            return;

        playerState = PlayerState.isDead;
        var killer = playerCollisionHandler.LastPlayerContact;
        photonView.RPC("Died", PhotonTargets.All, killer != null ? killer.photonView.viewID : 0);
        OnPlayerDied.Invoke();

        // Every client keeps its own alive count (RemovePlayer decrements it locally too), so the
        // death goes to all of them.
        if (GameplayController.Instance.isDeathmatch)
            StartCoroutine(RespawnAfterDeath());
        else
            GameplayController.Instance.photonView.RPC("PlayerDied", PhotonTargets.All);
    }

    [PunRPC]
    void Died(int killerViewID)
    {
        playerState = PlayerState.isDead;
        deaths++;
        DeathTime = Time.time;
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.isKinematic = true;

        PlayerManager killer;
        if (GameplayController.Instance.gameModel.players.TryGetValue(killerViewID, out killer) && killer != this)
            killer.kills++;
    }

    IEnumerator RespawnAfterDeath()
    {
        yield return new WaitForSeconds(respawnDelay);
        if (GameplayController.Instance.gameState == GameplayController.GameState.GameRunning)
            Respawn(false);
    }

    #endregion

    #region Movement

    public void StopAndLerpMovementBack(float seconds)
    {
        StopLerpingMovement();
        lerpCoroutine = StartCoroutine(LerpMovementBack(seconds));
    }

    IEnumerator LerpMovementBack(float seconds)
    {
        for (float t = 0f; t < seconds; t += Time.deltaTime)
        {
            currentForwardMovementFactor = Mathf.Lerp(0f, ForwardMovementFactor, t / seconds);
            yield return null;
        }
        currentForwardMovementFactor = ForwardMovementFactor;
        lerpCoroutine = null;
    }

    public void StopLerpingMovement()
    {
        if (lerpCoroutine != null)
            StopCoroutine(lerpCoroutine);
        lerpCoroutine = null;
    }

    /// <summary>
    /// Blocks dashing for the given time and ends a dash in progress: a knocked-back ram stops
    /// dashing.
    /// </summary>
    public void DashLock(float seconds)
    {
        if (dashLockCoroutine != null)
            StopCoroutine(dashLockCoroutine);
        dashLockCoroutine = StartCoroutine(DashLockFor(seconds));
    }

    IEnumerator DashLockFor(float seconds)
    {
        isDashLocked = true;
        dashCommandReceiver.FinishDash(true);
        yield return new WaitForSeconds(seconds);
        isDashLocked = false;
        dashLockCoroutine = null;
    }

    /// <summary>
    /// While sliding the ram keeps going the way it faced when the slide began.
    /// </summary>
    public void Slide()
    {
        StartCoroutine(SlideFor(slideDuration));
    }

    IEnumerator SlideFor(float seconds)
    {
        StartSlide();
        yield return new WaitForSeconds(seconds);
        EndSlide();
    }

    public void StartSlide()
    {
        isSliding = true;
        slideDirection = transform.forward;
    }

    public void EndSlide()
    {
        isSliding = false;
    }

    #endregion

    #region RPCs

    [PunRPC]
    public void PropagateName(string playerName)
    {
        name = playerName;
    }

    [PunRPC]
    public void SetPlayFabId(string id)
    {
        playFabId = id;
    }

    [PunRPC]
    public void PropagateReadiness(bool isReady)
    {
        readyToPlay = isReady;
    }

    [PunRPC]
    public void EnablePositionSynchronization()
    {
        GetComponent<PhotonTransformView>().enabled = true;
    }

    [PunRPC]
    public void DisablePositionSynchronization()
    {
        GetComponent<PhotonTransformView>().enabled = false;
    }

    /// <summary>
    /// Back to a fresh ram: no dash, lock, slide, bush or pending lerp, full drive and stamina.
    /// Position and life are left to MoveToSpawnPoint.
    /// </summary>
    [PunRPC]
    public void Reset()
    {
        StopAllCoroutines();
        lerpCoroutine = dashLockCoroutine = null;
        isDashLocked = false;
        EndSlide();
        InBush = false;
        dashCommandReceiver.FinishDash(false);
        dashCommandReceiver.currentStamina = dashCommandReceiver.maxStamina;
        currentForwardMovementFactor = ForwardMovementFactor;
        m_Rigidbody.velocity = Vector3.zero;
    }

    [PunRPC]
    public void PlaySound(string clip, float volume, string objectName, bool stopPrevious)
    {
        Singleton<AudioManager>.Instance.PlaySISO(clip, volume, objectName, stopPrevious);
    }

    /// <summary>
    /// Sent to all clients; the owner knocks its ram away from the blast.
    /// </summary>
    [PunRPC]
    public void AddExplosionForce(float force, Vector3 position)
    {
        if (!photonView.isMine)
            return;
        StopAndLerpMovementBack(1f);
        m_Rigidbody.AddExplosionForce(force, position, 5f, 1f, ForceMode.Impulse);
    }

    #endregion

    public void SendModelTo(PhotonPlayer player)
    {
        var modelSwitcher = GetComponent<ModelSwitcher>();
        if (modelSwitcher != null)
            photonView.RPC("SetModel", player, ModelIds(modelSwitcher));
    }

    public void SendModelTo(PhotonTargets targets)
    {
        var modelSwitcher = GetComponent<ModelSwitcher>();
        if (modelSwitcher != null)
            photonView.RPC("SetModel", targets, ModelIds(modelSwitcher));
    }

    object[] ModelIds(ModelSwitcher modelSwitcher)
    {
        return new object[] { modelSwitcher.currentHornsId.Value, modelSwitcher.currentFaceId.Value, modelSwitcher.currentMaterialSetId.Value };
    }
}
