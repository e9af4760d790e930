/*
 * Runs the pre-match lobby: each joining player is placed in a free showcase slot showing their
 * name, ready state and camera feed, and the ready toggle is synced to all clients over Photon
 * RPCs. showcaseToPlayerViewMap links slot indices to Photon view IDs. All display data is looked
 * up by view ID in the GameplayController's gameModel.players. Slots animate in on TryAddPlayer
 * and out on RemovePlayer or ResetPlayers. Showcase cameras are switched on only while this object
 * is enabled.
 */
using System.Collections.Generic;
using DG.Tweening;
using Photon;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LobbyManager : PunBehaviour
{
    public GameObject[] playerShowcases;
    public TMP_Text[] showcaseTexts;
    public RawImage[] showcaseImages;
    public RectTransform[] showcaseBorders;
    public Sprite readySprite;
    public Sprite unreadySprite;
    public Button addBotButton;
    public Button readyButton;

    /// <summary>
    /// Key is the showcase slot index and value is the Photon view ID of the player shown there. A
    /// slot is free exactly when its index is absent.
    /// </summary>
    private Dictionary<int, int> showcaseToPlayerViewMap = new Dictionary<int, int>();

    public static UnityEvent localPlayerReady = new UnityEvent();
    public static UnityEvent localPlayerUnready = new UnityEvent();

    void Start()
    {
        LoadShowcaseTexts();
        LoadShowcaseImages();
        LoadShowcaseBorders();
    }

    private void LoadShowcaseTexts()
    {
        // The Load methods overwrite any inspector-assigned arrays. Passing true includes inactive
        // children, which matters because free showcases are inactive.
        showcaseTexts = new TMP_Text[playerShowcases.Length];
        for (int i = 0; i < playerShowcases.Length; i++)
        {
            showcaseTexts[i] = playerShowcases[i].GetComponentInChildren<TMP_Text>(true);
        }
    }

    private void LoadShowcaseImages()
    {
        showcaseImages = new RawImage[playerShowcases.Length];
        for (int i = 0; i < playerShowcases.Length; i++)
        {
            showcaseImages[i] = playerShowcases[i].GetComponentInChildren<RawImage>(true);
        }
    }

    private void LoadShowcaseBorders()
    {
        showcaseBorders = new RectTransform[playerShowcases.Length];
        for (int i = 0; i < playerShowcases.Length; i++)
        {
            // Each showcase's border is taken to be its first child.
            showcaseBorders[i] = playerShowcases[i].transform.GetChild(0).GetComponent<RectTransform>();
        }
    }

    void OnEnable()
    {
        SetShowcaseCamerasActive(true);
    }

    public void Activate(UnityEvent refreshEvent)
    {
        // Later raises of the refresh event repaint every occupied slot.
        refreshEvent.AddListener(RefreshShowcases);
        gameObject.SetActive(true);
        RefreshShowcases();
        // Only the master client in deathmatch sees the add-bot button. OnMasterClientSwitched
        // repeats this check when the master changes.
        if (PhotonNetwork.isMasterClient && PunBehaviourSingleton<GameplayController>.Instance.isDeathmatch)
            addBotButton.gameObject.SetActive(true);
        else
            addBotButton.gameObject.SetActive(false);
    }

    public void RefreshShowcases()
    {
        foreach (var showcaseIndex in showcaseToPlayerViewMap.Keys)
        {
            showcaseTexts[showcaseIndex].transform.parent.GetComponent<Image>().sprite =
            PunBehaviourSingleton<GameplayController>.Instance.gameModel.players[showcaseToPlayerViewMap[showcaseIndex]].readyToPlay
            ? readySprite
            : unreadySprite;

            showcaseTexts[showcaseIndex].text =
            PunBehaviourSingleton<GameplayController>.Instance.gameModel.players[showcaseToPlayerViewMap[showcaseIndex]].name;
        }
    }

#region Register Players
    /// <summary>
    /// Ignores a player who is already shown, and also one whose data has not yet reached
    /// gameModel.players. When every slot is taken, the player gets no slot but the join sound
    /// still plays.
    /// </summary>
    [PunRPC]
    public void TryAddPlayer(int newPlayerViewId)
    {
        foreach (var viewId in showcaseToPlayerViewMap.Values)
        {
            if (viewId == newPlayerViewId)
            {
                return;
            }
            
        }

        bool playerDataReveived = false;
        foreach (var viewId in PunBehaviourSingleton<GameplayController>.Instance.gameModel.players.Keys)
        {
            if (viewId == newPlayerViewId)
                playerDataReveived = true;
        }

        if (playerDataReveived == false)
            return;

        int firstInactiveIndex = GetFirstInactiveShowcaseIndex();

        if (firstInactiveIndex >= 0)
        {
            ActivateShowcase(firstInactiveIndex, newPlayerViewId);
        }
        Singleton<AudioManager>.Instance.Play("JoinedLobby");
    }

    [PunRPC]
    public void RemovePlayer(int viewId)
    {
        // The break is required: DeactivateShowcase removes from the dictionary being enumerated,
        // and continuing the foreach would throw.
        foreach (var showcaseIndex in showcaseToPlayerViewMap.Keys)
        {
            if (showcaseToPlayerViewMap[showcaseIndex] == viewId)
            {
                DeactivateShowcase(showcaseIndex);
                break;
            }
        }
    }

    public void ResetPlayers()
    {
        // The keys are copied into a list first because DeactivateShowcase removes entries during
        // the loop.
        var showcaseIndexes = new List<int>(showcaseToPlayerViewMap.Keys);
        foreach (var showcaseIndex in showcaseIndexes)
        {
            DeactivateShowcase(showcaseIndex);
        }
    }

    private void ActivateShowcase(int index, int playerViewId)
    {
        // Add throws on a used index. TryAddPlayer only passes a free index from
        // GetFirstInactiveShowcaseIndex.
        showcaseToPlayerViewMap.Add(index, playerViewId);
        SetupShowcaseDisplay(index, PunBehaviourSingleton<GameplayController>.Instance.gameModel.players[playerViewId]);
        playerShowcases[index].SetActive(true);

        // Snaps the name plate to y 30, the border to y 130 and the border's inner child to scale
        // 0. It then tweens them to -180, -110 and scale 1, staggered by 0.1 s delays.
        showcaseTexts[index].transform.parent.GetComponent<RectTransform>().anchoredPosition =
            new Vector2(showcaseTexts[index].transform.parent.GetComponent<RectTransform>().anchoredPosition.x, 30);
        showcaseBorders[index].anchoredPosition = new Vector2(showcaseBorders[index].anchoredPosition.x, 130);
        showcaseBorders[index].transform.GetChild(0).GetComponent<RectTransform>().localScale = Vector3.zero;

        showcaseTexts[index].transform.parent.GetComponent<RectTransform>()
            .DOAnchorPosY(-180, 0.6f).SetEase(EasingFunctionsHolder.Instance.blizzardEase);

        showcaseBorders[index].DOAnchorPosY(-110, 0.6f).SetDelay(0.1f).SetEase(EasingFunctionsHolder.Instance.blizzardEase);
        showcaseBorders[index].transform.GetChild(0).DOScale(Vector3.one, 0.3f).SetDelay(0.2f);
    }

    private void DeactivateShowcase(int index)
    {
        // The slot becomes free at once, even though its exit tween is still running.
        showcaseToPlayerViewMap.Remove(index);

        int iCopy = index;

        // The showcase is deactivated when this tween ends, 0.7 s after the call, unless a new
        // player has taken the slot meanwhile; exit values mirror ActivateShowcase's start values.
        showcaseTexts[index].transform.parent.GetComponent<RectTransform>()
            .DOAnchorPosY(30, 0.6f).SetDelay(0.1f)
            .SetEase(EasingFunctionsHolder.Instance.reverseBlizzardEase)
            .OnComplete(() => { if (!showcaseToPlayerViewMap.ContainsKey(iCopy)) playerShowcases[iCopy].SetActive(false); });

        showcaseBorders[index].DOAnchorPosY(130, 0.6f).SetEase(EasingFunctionsHolder.Instance.reverseBlizzardEase);
        showcaseBorders[index].transform.GetChild(0).DOScale(Vector3.zero, 0.3f);
    }

    private void SetupShowcaseDisplay(int showcaseIndex, PlayerManager player)
    {
        showcaseTexts[showcaseIndex].text = player.name;
        // The PlayerShowcaseController sits on the name plate's parent, two levels above the text.
        showcaseTexts[showcaseIndex].transform.parent.transform.parent.GetComponent<PlayerShowcaseController>().owner = player;
        showcaseTexts[showcaseIndex].transform.parent.GetComponent<Image>().sprite =
        player.readyToPlay
        ? readySprite
        : unreadySprite;
        // Shows the render texture of the first camera under the player, including inactive ones.
        showcaseImages[showcaseIndex].texture = player.GetComponentInChildren<Camera>(true).targetTexture;
    }

    /// <summary>
    /// Returns the lowest free slot index, or -1 when all are taken.
    /// </summary>
    private int GetFirstInactiveShowcaseIndex()
    {
        for (int i = 0; i < playerShowcases.Length; i++)
        {
            if (!showcaseToPlayerViewMap.ContainsKey(i))
            {
                return i;
            }
        }

        return -1;
    }
#endregion

#region Ready management
    public void ToggleReady()
    {
        if (PlayerManager.LocalPlayerManagerInstance.readyToPlay)
        {
            UnreadyPlayer();
        }
        else
        {
            ReadyPlayer();
        }
    }

    public void ReadyPlayer()
    {
        SwapButtonSprites();
        localPlayerReady.Invoke();
        // The RPC also reaches this client, so the local showcase is updated by AddReadyPlayer
        // like every other client's.
        photonView.RPC("AddReadyPlayer", PhotonTargets.All, PlayerManager.LocalPlayerInstance.GetPhotonView().viewID);
    }

    public void UnreadyPlayer()
    {
        SwapButtonSprites();
        localPlayerUnready.Invoke();
        photonView.RPC("RemoveReadyPlayer", PhotonTargets.All, PlayerManager.LocalPlayerInstance.GetPhotonView().viewID);
    }

    [PunRPC]
    public void AddReadyPlayer(int viewId)
    {
        foreach (var showcaseIndex in showcaseToPlayerViewMap.Keys)
        {
            if (showcaseToPlayerViewMap[showcaseIndex] == viewId)
            {
                showcaseTexts[showcaseIndex].transform.parent.GetComponent<Image>().sprite = readySprite;
            }
        }
    }

    [PunRPC]
    public void RemoveReadyPlayer(int viewId)
    {
        foreach (var showcaseIndex in showcaseToPlayerViewMap.Keys)
        {
            if (showcaseToPlayerViewMap[showcaseIndex] == viewId)
            {
                showcaseTexts[showcaseIndex].transform.parent.GetComponent<Image>().sprite = unreadySprite;
            }
        }
    }

    /// <summary>
    /// Swaps the button's normal and pressed sprites. SpriteState is a struct, so the copy has to
    /// be written back. Two calls restore the original look.
    /// </summary>
    private void SwapButtonSprites()
    {
        var imageSprite = readyButton.image.sprite;
        var spriteState = readyButton.spriteState;
        readyButton.image.sprite = spriteState.pressedSprite;
        spriteState.pressedSprite = imageSprite;
        readyButton.spriteState = spriteState;
    }
#endregion

    private void SetShowcaseCamerasActive(bool value)
    {
        foreach (var player in PunBehaviourSingleton<GameplayController>.Instance.gameModel.playersList)
        {
            // Expects every player to have a child named exactly "ShowcaseCamera".
            if (player != null)
                player.transform.Find("ShowcaseCamera").gameObject.SetActive(value);
        }
    }

    void OnDisable()
    {
        SetShowcaseCamerasActive(false);
    }

    public void ChangeLocalModelToNext()
    {
        PlayerManager.LocalPlayerInstance.GetComponent<PlayerModelController>().ChangeModelToNext();
    }

    public void ChangeLocalModelToPrevious()
    {
        PlayerManager.LocalPlayerInstance.GetComponent<PlayerModelController>().ChangeModelToPrevious();
    }

    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (PhotonNetwork.isMasterClient && PunBehaviourSingleton<GameplayController>.Instance.isDeathmatch)
            addBotButton.gameObject.SetActive(true);
        else
            addBotButton.gameObject.SetActive(false);
    }
}
