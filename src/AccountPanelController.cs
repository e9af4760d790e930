/*
 * Shows the player's name with two buttons that link or unlink Google and Facebook sign-in, and
 * opens a prompt for changing the display name. Each button's label and click action come from the
 * PF_PlayerData link flags. They are set when the panel is shown and again when PF_Bridge reports
 * a successful link or unlink call, so a button flips only after the server confirms. A new name
 * must pass ValidateName before PF_Authentication.UpdateDisplayName is asked to store it.
 */
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class AccountPanelController : MonoBehaviour
{
    public TMP_Text nameText;
    public Button googleButton;
    public Button facebookButton;

    /// <summary>
    /// Raised when a submitted name is accepted, including a name equal to the one already shown;
    /// it is handed to the name prompt.
    /// </summary>
    private UnityEvent onNamePositivelyValidated = new UnityEvent();

    /// <summary>
    /// Subscribed only while enabled, so a hidden panel ignores link results and is brought up to
    /// date by Show instead.
    /// </summary>
    private void OnEnable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess += HandleCallbackSuccess;
    }

    private void OnDisable()
    {
        PF_Bridge.OnPlayfabCallbackSuccess -= HandleCallbackSuccess;
    }

    void Awake()
    {
        Singleton<AudioManager>.Instance.RegisterButton(googleButton);
        Singleton<AudioManager>.Instance.RegisterButton(facebookButton);
    }

    public void Show(string name)
    {
        // Activated first: the button labels are looked up among active children.
        gameObject.SetActive(true);
        nameText.text = name;
        SetFacebookButtonState();
        SetGoogleButtonState();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    private void SetGoogleButtonState()
    {
        if (PF_PlayerData.linkedWithGoogle)
        {
            googleButton.GetComponentInChildren<TMP_Text>().text = "Unlink Google";
            // Clearing first keeps exactly one runtime action on the button; without it, each Show
            // or callback would stack link and unlink actions together. Listeners set in the
            // Inspector are not removed by RemoveAllListeners.
            googleButton.onClick.RemoveAllListeners();
            googleButton.onClick.AddListener(UnlinkGoogle);
        }
        else
        {
            googleButton.GetComponentInChildren<TMP_Text>().text = "Link with Google";
            googleButton.onClick.RemoveAllListeners();
            googleButton.onClick.AddListener(LinkWithGoogle);
        }
    }
    private void SetFacebookButtonState()
    {
        if (PF_PlayerData.linkedWithFacebook)
        {
            facebookButton.GetComponentInChildren<TMP_Text>().text = "Unlink Facebook";
            facebookButton.onClick.RemoveAllListeners();
            facebookButton.onClick.AddListener(UnlinkFacebook);
        }
        else
        {
            facebookButton.GetComponentInChildren<TMP_Text>().text = "Link with Facebook";
            facebookButton.onClick.RemoveAllListeners();
            facebookButton.onClick.AddListener(LinkWithFacebook);
        }
    }
    /// <summary>
    /// This callback fires for every successful PlayFab call; only the four link and unlink methods
    /// touch the buttons, each re-reading the link flags for its own button.
    /// </summary>
    private void HandleCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        if (method == PlayFabAPIMethods.LinkFacebookId || method == PlayFabAPIMethods.UnlinkFacebookId)
        {
            SetFacebookButtonState();
        }
        if (method == PlayFabAPIMethods.LinkGoogleId || method == PlayFabAPIMethods.UnlinkGoogleId)
        {
            SetGoogleButtonState();
        }
    }
    public void EnableNameChangePrompt()
    {
        Singleton<DialogCanvasController>.Instance.RequestNamePrompt(ValidateName, 20, nameText.text, onNamePositivelyValidated, true);
    }

    public void LinkWithGoogle()
    {
        PF_Authentication.StartGoogleLink();
    }
    public void UnlinkGoogle()
    {
        PF_Authentication.UnlinkGoogle();
    }

    public void LinkWithFacebook()
    {
        PF_Authentication.StartFacebookLogin();
    }
    public void UnlinkFacebook()
    {
        PF_Authentication.UnlinkFbAccount();
    }
    public void ValidateName(string name)
    {
        // An unchanged name counts as accepted and sends nothing to the server.
        if (name == nameText.text)
        {
            if (onNamePositivelyValidated != null)
            {
                onNamePositivelyValidated.Invoke();
            }

            return;
        }

        // GameController decides; a rejected name does nothing here, so the event is not raised
        // and nothing is sent.
        if (Singleton<GameController>.Instance.ValidateName(name))
        {
            PF_Authentication.UpdateDisplayName(name);

            if(onNamePositivelyValidated != null)
            {
                onNamePositivelyValidated.Invoke();
            }
        }
    }
}
