/*
 * Shows the player's name and trailer and handles choosing a name. While enabled it listens to
 * PF_Bridge success and error callbacks. When account info arrives it fills the texts, and if
 * there is no name it opens the name prompt with ValidateName as its callback. After a
 * display-name update it requests account info again and raises onNamePositivelyValidated.
 * ValidateName skips the request for an unchanged name; otherwise GameController checks the name
 * and TryUpdateName sends it, with retries.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class NameDisplay : MonoBehaviour
{
    public TMP_Text nameText;
    public TMP_Text trailerText;

    UnityEvent onNamePositivelyValidated = new UnityEvent();

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means callbacks are handled only while
        // the object is active.
        PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;
        PF_Bridge.OnPlayFabCallbackError += HandleCallbackError;
    }

    private void OnDisable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;
        PF_Bridge.OnPlayFabCallbackError -= HandleCallbackError;
    }

    void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        if (method == PlayFabAPIMethods.GetAccountInfo)
        {
            Debug.Log(PF_PlayerData.PlayerName);
            if (PF_PlayerData.PlayerName != null)
            {
                nameText.text = PF_PlayerData.PlayerName;
            }
            else
            {
                nameText.text = "Unnamed";

                // Opens the prompt with "Unnamed" as its starting text and 20 as the limit passed
                // in.
                Singleton<DialogCanvasController>.Instance.RequestNamePrompt(ValidateName, 20, nameText.text, onNamePositivelyValidated); //Get player name
                Singleton<DialogCanvasController>.Instance.RequestInfoDialog("Choose Name", "Before playing, please choose the name for your ram");
            }

            if (PF_PlayerData.NameTrailer != null)
            {
                trailerText.text = "#" + PF_PlayerData.NameTrailer;
            }
            else
            {
                trailerText.text = "default";
            }
        }
        // A successful rename asks for account info again, and its success branch above then
        // refreshes the texts.
        if (method == PlayFabAPIMethods.UpdateDisplayName)
        {
            //get info again - update name display
            PF_PlayerData.GetAccountInfo();
            Singleton<DialogCanvasController>.Instance.HideInfoDialog(0);
            if (onNamePositivelyValidated != null)
            {
                onNamePositivelyValidated.Invoke();
            }
        }
    }

    void HandleCallbackError(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        if (method == PlayFabAPIMethods.UpdateDisplayName)
        {
            Singleton<DialogCanvasController>.Instance.RequestErrorPrompt("Name unavailable", "Please choose different name.");
        }
    }

    public void EnableNameChangePrompt()
    {
        Singleton<DialogCanvasController>.Instance.RequestNamePrompt(ValidateName, 20, nameText.text, onNamePositivelyValidated);
    }

    /// <summary>
    /// Counts send attempts for the current name; reset for each name that passes validation.
    /// </summary>
    int updateDisplayNameTries = 0;
    /// <summary>
    /// Update in playfab and load data if successful (count as signed in)
    /// </summary>
    public void ValidateName(string name)
    {
        // An unchanged name raises the validated event without sending a request.
        if (name == PF_PlayerData.PlayerName)
        {
            if (onNamePositivelyValidated != null)
            {
                onNamePositivelyValidated.Invoke();
            }
        }
        else
        {
            if (Singleton<GameController>.Instance.ValidateName(name))
            {
                updateDisplayNameTries = 0;
                TryUpdateName(name);
            }
        }
    }

    void TryUpdateName(string triedName)
    {
        updateDisplayNameTries++;
        // Sends on attempts 1 to 4; the callback passed third calls this again, and the fifth call
        // shows the error prompt instead.
        if (updateDisplayNameTries < 5)
        {
            PF_Authentication.UpdateDisplayName(triedName, null,
            () =>
            {
                TryUpdateName(triedName);
            });
        }
        else
        {
            Singleton<DialogCanvasController>.Instance.RequestErrorPrompt("Error Occured", "Try again later");
        }
    }

}
