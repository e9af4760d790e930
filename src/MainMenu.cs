/*
 * Runs the main menu. On enable it listens for PlayFab callback successes and requests title data,
 * and the title-data result triggers a batch of player, catalog and friends requests. The
 * account-info result and the Photon master connection each check the other's state, so the Photon
 * player name is set and the play button is enabled by whichever arrives last. A missing Photon
 * connection, checked at Start and whenever the app regains focus, disables the play button and
 * requests a new Photon token. Opening a chest pulls the camera back to a full viewport. The chest
 * spawns once the camera reaches its viewing position, and opening it restores the view and
 * refetches the inventory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Photon;
using DG.Tweening;

public class MainMenu : PunBehaviour
{
    public MainMenuCanvasController uiController;
    public UnityEvent disconnectFromPhotonOccured;
    public UnityEvent connectedToPhoton;

    public GameObject mainMenuCamera;
    public GameObject gameplayObjects;

    /// <summary>
    /// Set once account info arrives. OnConnectedToMaster needs it before it copies the player name
    /// into Photon.
    /// </summary>
    bool nameReceivedFromServer = false;
    private void OnEnable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;
        PF_FriendsData.CurrentStatus = FriendEntry.UserStatus.InMainMenu;
        // The title-data result is the starting point of the request chain handled below.
        PF_GameData.GetTitleData();
    }

    void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        if (method == PlayFabAPIMethods.GetUserInventory)
        {
            /* Handle Get User Inventory  */
            InitializeRewardsPanel();
            // Every inventory result sets up the rewards panel again; the panel keeps only the
            // latest opening callback.
            uiController.UpdateGoldDisplay();
        }
        if (method == PlayFabAPIMethods.PurchaseItem)
        {
            InventoryUpdated();
        }
        // These requests wait for title data.
        if (method == PlayFabAPIMethods.GetTitleData_General)
        {
            PF_PlayerData.GetUserStatistics();
            PF_PlayerData.GetUserInventory(true);
            PF_PlayerData.GetAccountInfo();
            PF_PlayerData.GetUserLeaderboardPosition("RankPoints", 1); ;
            PF_PlayerData.GetUserReadOnlyData();

            PF_GameData.GetCatalogItems();
            PF_FriendsData.GetFriendsList();
        }

        if(method == PlayFabAPIMethods.GetAccountInfo)
        {
            nameReceivedFromServer = true;
            // If Photon is already connected, the name is set and the button enabled here.
            // Otherwise OnConnectedToMaster does it later.
            if(PhotonNetwork.connected)
            {
                PhotonNetwork.playerName = PF_PlayerData.PlayerName;
                if (connectedToPhoton != null) connectedToPhoton.Invoke();
            }
        }
    }

    private void OnDisable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;
    }

    void Start()
    {
        // Replaces both events with fresh instances. ConnectToPhotonIfNeeded runs before the
        // listeners below are added, so a disconnect found at Start reaches no listener.
        disconnectFromPhotonOccured = new UnityEvent();
        connectedToPhoton = new UnityEvent();

        ConnectToPhotonIfNeeded();

        disconnectFromPhotonOccured.AddListener(uiController.SetPlayButtonUninteractible);
        connectedToPhoton.AddListener(uiController.SetPlayButtonInteractible);

        // The chest is spawned only when the camera reports reaching its chest viewing position.
        mainMenuCamera.GetComponent<MainMenuCamera>().onChestViewingPositionEvent.AddListener(SpawnChest);
    }

    void InitializeRewardsPanel()
    {
        uiController.InitializeRewardsPanel(PF_PlayerData.GetOwnedChestCount(), new UnityAction(ChestOpeningInitiated));
    }

	public void PlayGame() {
        Debug.LogWarning("photonConnected: " + PhotonNetwork.connected);
        // The first callback starts deathmatch and the second starts the other mode.
        Singleton<DialogCanvasController>.Instance.RequestGameModePanel(() => StartGame(true), () => StartGame(false), true);
    }

    void StartGame(bool deathmatch)
    {
        // The gameplay objects wake here, so the mode is set between their Awake and Start.
        gameplayObjects.SetActive(true);
        PunBehaviourSingleton<GameplayController>.Instance.isDeathmatch = deathmatch;
    }


    void InventoryUpdated()
    {
        uiController.UpdateGoldDisplay();
    }

    void OnApplicationFocus(bool focus)
    {
        // focus is true when the application regains focus, which is when the connection is
        // checked again.
        if (focus)
        {
            ConnectToPhotonIfNeeded();
        }
    }

    void ConnectToPhotonIfNeeded()
    {
        if (!PhotonNetwork.connected)
        {
            if(disconnectFromPhotonOccured != null) disconnectFromPhotonOccured.Invoke();
            PF_Authentication.RequestPhotonToken(false);
        }
    }

    public override void OnConnectedToMaster()
    {
        if (nameReceivedFromServer)
        {
            PhotonNetwork.playerName = PF_PlayerData.PlayerName;
            if (connectedToPhoton != null) connectedToPhoton.Invoke();
        }  
    }

    public void ChestOpeningInitiated()
    {
        mainMenuCamera.GetComponent<Animator>().SetTrigger("moveBack");
        // Expands the camera to the whole screen while it moves back.
        StartCoroutine(ScaleCamera(new Rect(0, 0, 1, 1)));
        uiController.HideMainCanvas();
    }

    void SpawnChest()
    {
        Singleton<ChestSpawner>.Instance.SpawnChest(OnChestOpened);
    }

    public void OnChestOpened()
    {
        mainMenuCamera.GetComponent<Animator>().SetTrigger("moveFront");
        // Moves the viewport's left edge to 40% of the screen width as the camera returns.
        StartCoroutine(ScaleCamera(new Rect(0.4f, 0, 1, 1)));
        uiController.ShowMainCanvas();

        // Fetches the inventory again, now that the chest is unlocked, so the panel and gold amount show what it gave.
        PF_PlayerData.GetUserInventory(false);
    }

    public void HideUI()
    {
        uiController.HideMainCanvas();
    }

    /// <summary>
    /// Interpolates all four viewport components from the current rect to targetRect over lerpTime
    /// seconds. The ratio is eased by MovementHelper.InEase, and the rect is applied once per
    /// frame.
    /// </summary>
    IEnumerator ScaleCamera(Rect targetRect, float lerpTime = 1)
    {
        float startTime = Time.time;
        Rect startRect = Camera.main.rect;
        while (Time.time < startTime + lerpTime)
        {
            float lerpRatio = (Time.time - startTime) / (lerpTime);
            lerpRatio = MovementHelper.InEase(lerpRatio, 2.0f);

            Rect newRect = new Rect();
            newRect.x = Mathf.Lerp(startRect.x, targetRect.x, lerpRatio);
            newRect.y = Mathf.Lerp(startRect.y, targetRect.y, lerpRatio);
            newRect.width = Mathf.Lerp(startRect.width, targetRect.width, lerpRatio);
            newRect.height = Mathf.Lerp(startRect.height, targetRect.height, lerpRatio);

            Camera.main.rect = newRect;

            yield return new WaitForEndOfFrame();
        }

        // The loop exits before the ratio reaches 1, so the exact target is set here.
        Camera.main.rect = targetRect;
    }
}
