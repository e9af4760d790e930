/*
 * Loads the name saved in PlayerPrefs into the attached InputField on start and sets it as the
 * Photon player name. SetPlayerName saves a new value and makes it the network name.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class PlayerNameField : MonoBehaviour
{
    private static string playerNamePrefKey = "PlayerName";


    void Start()
    {
        string defaultName = string.Empty;
        InputField _inputField = GetComponent<InputField>();
        if (_inputField != null)
        {
            if (PlayerPrefs.HasKey(playerNamePrefKey))
            {
                defaultName = PlayerPrefs.GetString(playerNamePrefKey);
                _inputField.text = defaultName;
            }
        }

        // Runs even when the field or saved key is missing, keeping defaultName's initial value.
        PhotonNetwork.playerName = defaultName;
    }

    public void SetPlayerName(string value)
    {
        PhotonNetwork.playerName = value + " "; // force latest name to be used
        // The stored value lacks the trailing space added to the network name.
        PlayerPrefs.SetString(playerNamePrefKey, value);
    }
}
