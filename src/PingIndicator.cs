/*
 * Shows the current Photon ping and tracks how long it stays very bad. After
 * secondsWithVeryBadPingWarningTime seconds it shows a warning, and after
 * secondsWithVeryBadPingLimit seconds it leaves the room. Update runs its steps in order each
 * frame, so the warning and leave checks read the counter as updated in that same frame.
 */
using TMPro;
using UnityEngine;

public class PingIndicator : MonoBehaviour
{
    public int badPingLowerLimit = 120;
    public int badPingUpperLimit = 200;

    public bool showGoodPing = true;

    public TMP_Text pingText;
    public GameObject warningText;

    public float secondsWithVeryBadPingLimit = 7f;
    public float secondsWithVeryBadPingWarningTime = 1f;
    private float secondsWithVeryBadPing;


    // Use this for initialization
    void Start()
    {
        pingText = GetComponentInChildren<TMP_Text>();
    }

    // Update is called once per frame
    void Update()
    {
        ShowPing();
        CheckForVeryBadPing();
        ControlWarning();
        CheckForBadPingKick();
    }

    private void ShowPing()
    {
        // A ping of exactly badPingLowerLimit, 120 by default, is still shown, and in white, since
        // the red check is strictly greater.
        if (PhotonNetwork.GetPing() < badPingLowerLimit && !showGoodPing)
        {
            pingText.gameObject.SetActive(false);
        }
        else
        {
            if (!pingText.gameObject.activeSelf)
            {
                pingText.gameObject.SetActive(true);
            }
            pingText.text = PhotonNetwork.GetPing().ToString();
            
            if (PhotonNetwork.GetPing() > badPingLowerLimit)
            {
                pingText.color = Color.red;
            }
            else
            {
                pingText.color = Color.white;
            }
        }
    }

    private void CheckForVeryBadPing()
    {
        // The threshold adds the round-trip variance. With the default of 200 and a variance of
        // 15, only pings above 215 count. Any frame at or below it resets the counter, so only
        // unbroken runs add up.
        if (PhotonNetwork.GetPing() > badPingUpperLimit + PhotonNetwork.networkingPeer.RoundTripTimeVariance)
        {
            secondsWithVeryBadPing += Time.deltaTime;
        }
        else
        {
            secondsWithVeryBadPing = 0f;
        }
    }

    private void ControlWarning()
    {
        if (secondsWithVeryBadPing >= secondsWithVeryBadPingWarningTime)
        {
            warningText.SetActive(true);
        }
        else
        {
            warningText.SetActive(false);
        }
    }

    private void CheckForBadPingKick()
    {
        if (secondsWithVeryBadPing >= secondsWithVeryBadPingLimit)
        {
            PhotonNetwork.LeaveRoom(true);
        }
    }
}
