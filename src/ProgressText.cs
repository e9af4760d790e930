/*
 * Shows Photon's detailed connection state as text and refreshes it every frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ProgressText : MonoBehaviour
{
    private Text text;

    void Start()
    {
        text = GetComponent<Text>();
    }

    void Update()
    {
        text.text = PhotonNetwork.connectionStateDetailed.ToString();
    }
}
