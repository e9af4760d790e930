/*
 * Shows a paged PlayFab leaderboard in a scrolling popup. On Show with no rows yet, it fetches the
 * rows around the player, builds a row object for each and scrolls to the player. Update watches
 * the scroll position, and near the top or bottom it raises ReachedScrollerEnd. Awake wires that
 * event to fetch the next page, which ShowMoreEntries adds above or below. sentRequest holds off
 * new requests until a page has arrived and a one-second delay has passed. InsertNewEntry keeps
 * the linked list of rows in screen order and trims the far end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class LeaderboardPanelController : PopupWindow
{
    /// <summary>
    /// bottom is true when the lower end was reached; startingPosition is the 1-based rank of the
    /// row at that end.
    /// </summary>
    public delegate void ReachedScrollerEndHandler(bool bottom, int startingPosition);
    public event ReachedScrollerEndHandler ReachedScrollerEnd;

    public GameObject leaderboardEntryPrefab;
    public GameObject leaderboardPanel;

    /// <summary>
    /// Most rows kept at once; beyond it InsertNewEntry destroys the row at the end opposite the
    /// insert.
    /// </summary>
    public int recordsInLeaderboardLimit = 300;

    public ScrollRect scrollRect;
    public RectTransform contentsTransform;
    public TMP_Text ownRankText;

    public Sprite[] leaderboardEntryImages;

    /// <summary>
    /// Rows in display order, highest rank first; Update reads both ends to decide which way to
    /// page.
    /// </summary>
    LinkedList<LeaderboardEntry> leaderboardEntryPanels = new LinkedList<LeaderboardEntry>();
    List<PlayFab.ClientModels.PlayerLeaderboardEntry> entriesAroundUser = new List<PlayFab.ClientModels.PlayerLeaderboardEntry>();

    /// <summary>
    /// True from the moment a page is requested until DelayRequestAquisition clears it, so Update
    /// raises one request at a time.
    /// </summary>
    private bool sentRequest = false;

    /// <summary>
    /// Rank of the leaderboard's last row, set once a bottom request comes back empty; -1 until
    /// then, so paging down stays allowed.
    /// </summary>
    private int lastPosition = -1;

    /// <summary>
    /// Index of the sprite for the next row; the property below wraps it to 0.
    /// </summary>
    private int currentLeaderboardEntryImageIndex;

    // Update is called once per frame
    void Update()
    {
        if (leaderboardEntryPanels.Count > 0 && !sentRequest)
        {
            // normalizedPosition.y is 1 at the top and 0 at the bottom, so the upper quarter pages
            // up unless rank 1 is already shown.
            if (scrollRect.normalizedPosition.y > 0.75f && leaderboardEntryPanels.First.Value.position != 1)
            {
                OnScrollbarEndReached(false, leaderboardEntryPanels.First.Value.position);
            }
            else if (scrollRect.normalizedPosition.y < 0.25f && leaderboardEntryPanels.Last.Value.position != lastPosition)
            {
                OnScrollbarEndReached(true, leaderboardEntryPanels.Last.Value.position);
            }
        }
    }

    protected virtual void OnScrollbarEndReached(bool bottom, int startingPosition)
    {
        // With no subscriber sentRequest stays false, so Update checks again next frame.
        if (ReachedScrollerEnd != null)
        {
            ReachedScrollerEnd(bottom, startingPosition);
            sentRequest = true;
        }
    }

    int CurrentLeaderboardEntryImageIndex
    {
        get => currentLeaderboardEntryImageIndex;
        set
        {
            currentLeaderboardEntryImageIndex = value;
            // Wraps the index, e.g. with 3 images the rows get sprites 0, 1, 2, 0, 1 and so on.
            if (currentLeaderboardEntryImageIndex >= leaderboardEntryImages.Length)
            {
                currentLeaderboardEntryImageIndex = 0;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        MovePanelToInactivePosition();
        // Each end hit requests a page of the "RankPoints" statistic from that row's rank, and
        // ShowMoreEntries adds the result on the same side.
        ReachedScrollerEnd += (bottom, rank) => PF_GameData.GetLeaderboardPage("RankPoints", bottom, rank, entries => ShowMoreEntries(entries, bottom));
    }

    public override void Show()
    {
        base.Show();
        CurrentLeaderboardEntryImageIndex = 0;
        // Only the first showing loads data; later showings keep the rows already built.
        if (leaderboardEntryPanels.Count == 0)
            PF_GameData.GetLeaderboardAroundUser("RankPoints", (entries, position) => { LoadAroundUser(entries, position); ShowEntriesAroundUser(); });
    }


    /// <summary>
    /// userPosition is 0-based, so the text shows the 1-based rank, e.g. 0 shows as 1;
    /// CenterOnCurrentUser parses it back.
    /// </summary>
    public void LoadAroundUser(List<PlayFab.ClientModels.PlayerLeaderboardEntry> newEntries, int userPosition)
    {
        this.entriesAroundUser = newEntries;
        //Show user rank
        ownRankText.text = (userPosition + 1).ToString();
    }

    public void ShowEntriesAroundUser()
    {
        for (int i = 0; i < entriesAroundUser.Count; i++)
        {
            var name = GetName(entriesAroundUser[i].DisplayName);
            var trailer = GetTrailer(entriesAroundUser[i].DisplayName);
            // Position in the results is 0-based, so adding 1 gives the rank shown.
            LeaderboardEntry entry = GenerateEntry(entriesAroundUser[i].Position + 1, name, trailer, entriesAroundUser[i].StatValue);
            InsertNewEntry(entry, true);
        }
        CenterOnCurrentUser();
    }

    void CenterOnCurrentUser()
    {
        float positionDelta = 0;
        // Adds 100 for each row before the player's row, e.g. the player in the fifth row gives
        // 400.
        for (var node = leaderboardEntryPanels.First; node.Next != null; node = node.Next)
        {
            if (node.Value.position == int.Parse(ownRankText.text))
            {
                break;
            }
            positionDelta += 100;
        }

        // Starts at minus half the content height and moves by that sum, clamped to plus or minus
        // half, e.g. height 2000 and sum 400 gives -600.
        float contentPosition = Mathf.Clamp((-contentsTransform.sizeDelta.y / 2) + positionDelta, -contentsTransform.sizeDelta.y / 2, contentsTransform.sizeDelta.y / 2);
        contentsTransform.anchoredPosition = new Vector2(0, contentPosition);
        //Snap to user entry (force loading before snaping)
        Canvas.ForceUpdateCanvases();
        // Holds off paging for a second so the jump itself is not read as reaching an end.
        sentRequest = true;
        StartCoroutine(DelayRequestAquisition());
    }

    public void ShowMoreEntries(List<PlayFab.ClientModels.PlayerLeaderboardEntry> newEntries, bool toBottom)
    {
        if (newEntries.Count != 0)
        {
            // Appending below walks the page forward; adding above walks it backward, each row
            // going in front, so ranks 11 to 20 end up with 11 on top.
            int i = toBottom ? 0 : newEntries.Count - 1;
            while (toBottom ? i < newEntries.Count : i >= 0)
            {
                var name = GetName(newEntries[i].DisplayName);
                var trailer = GetTrailer(newEntries[i].DisplayName);
                LeaderboardEntry entry = GenerateEntry(newEntries[i].Position + 1, name, trailer, newEntries[i].StatValue);
                if (!toBottom)
                {
                    // Puts the row object at the top of the layout so screen order matches the
                    // list.
                    entry.transform.SetAsFirstSibling();
                }
                InsertNewEntry(entry, toBottom);
                i = toBottom ? ++i : --i;
            }

            // Sends the scroll view an end-drag and then a begin-drag, so a drag in progress
            // restarts from the content's new position.
            PointerEventData pe = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(scrollRect.gameObject, pe, ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute(scrollRect.gameObject, pe, ExecuteEvents.beginDragHandler);
            Canvas.ForceUpdateCanvases();
        }
        else if (toBottom)
        {
            // No rows below: the last one shown is the leaderboard's end, so it is asked no more.
            lastPosition = leaderboardEntryPanels.Last.Value.position;
        }
        // A coroutine cannot start on an inactive object, so the flag is cleared at once instead.
        if (gameObject.activeSelf)
        {
            StartCoroutine(DelayRequestAquisition());
        }
        else
        {
            sentRequest = false;
        }
    }

    IEnumerator DelayRequestAquisition()
    {
        yield return new WaitForSeconds(1);
        sentRequest = false;
    }

    void InsertNewEntry(LeaderboardEntry entry, bool toBottom)
    {
        float offset;
        if (toBottom)
        {
            leaderboardEntryPanels.AddLast(entry);
            // Moves the content by the row height less 10, negative in y for a row added below and
            // positive for one above, e.g. a 100-high row gives -90 or +90.
            offset = -entry.GetComponent<RectTransform>().rect.height + 10;
        }
        else
        {
            leaderboardEntryPanels.AddFirst(entry);
            offset = +entry.GetComponent<RectTransform>().rect.height - 10;
        }
        contentsTransform.anchoredPosition = new Vector2(contentsTransform.anchoredPosition.x, contentsTransform.anchoredPosition.y + offset);
        // Past the limit the row at the opposite end is destroyed and unlinked, so the count stays
        // at recordsInLeaderboardLimit.
        if (leaderboardEntryPanels.Count > recordsInLeaderboardLimit)
        {
            if (toBottom)
            {
                Destroy(leaderboardEntryPanels.First.Value.gameObject);
                leaderboardEntryPanels.RemoveFirst();
            }
            else
            {
                Destroy(leaderboardEntryPanels.Last.Value.gameObject);
                leaderboardEntryPanels.RemoveLast();
            }
        }
    }

    LeaderboardEntry GenerateEntry(int position, string name, string trailer, int statValue)
    {
        GameObject entry = Instantiate(leaderboardEntryPrefab, leaderboardPanel.transform);
        // Reading and then incrementing the property gives each new row the next sprite, wrapping
        // past the array's end.
        entry.GetComponent<Image>().sprite = this.leaderboardEntryImages[CurrentLeaderboardEntryImageIndex];
        CurrentLeaderboardEntryImageIndex++;
        entry.GetComponent<LeaderboardEntry>().SetValues(position, name, trailer, statValue);
        return entry.GetComponent<LeaderboardEntry>();
    }

    LeaderboardEntry GenerateEmptyEntry()
    {
        GameObject entry = Instantiate(leaderboardEntryPrefab, leaderboardPanel.transform);
        entry.GetComponent<Image>().sprite = this.leaderboardEntryImages[currentLeaderboardEntryImageIndex];
        CurrentLeaderboardEntryImageIndex++;
        entry.GetComponent<LeaderboardEntry>().SetEmpty();
        return entry.GetComponent<LeaderboardEntry>();
    }

    string GetName(string name)
    {
        // A null name, or one no longer than playerNameTrailerSize, gives null for both parts;
        // with size 4, a 10-character name keeps its first 6 characters here.
        if (name != null && name.Length > PF_PlayerData.playerNameTrailerSize)
        {
            return name.Substring(0, name.Length - PF_PlayerData.playerNameTrailerSize);
        }
        else
        {
            return null;
        }
    }

    string GetTrailer(string name)
    {
        if (name != null && name.Length > PF_PlayerData.playerNameTrailerSize)
        {
            // Takes the last playerNameTrailerSize characters, the part GetName cuts off.
            return name.Substring(name.Length - PF_PlayerData.playerNameTrailerSize, PF_PlayerData.playerNameTrailerSize);
        }
        else
        {
            return null;
        }
    }

}
