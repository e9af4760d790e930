/*
 * Asks a yes-or-no question in a popup and reports the answer to a callback supplied with the
 * question. The two buttons close the popup and answer true or false, and a Hide can also report
 * false.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfirmationPromptController : PopupWindow
{
    public Button confirmButton;
    public Button denyButton;
    public TMP_Text message;
    public TMP_Text title;

    /// <summary>
    /// Must be set through the three-argument Show before any button press or Hide, since each of
    /// them invokes it.
    /// </summary>
    private UnityAction<bool> responseCallback;

    private void Start()
    {
        confirmButton.onClick.AddListener(Confirmed);
        denyButton.onClick.AddListener(Denied);

        Singleton<AudioManager>.Instance.RegisterButton(confirmButton);
        Singleton<AudioManager>.Instance.RegisterButton(denyButton);
    }

    public void Confirmed()
    {
        Hide();
        responseCallback(true);
    }

    public void Denied()
    {
        Hide();
        responseCallback(false);
    }

    public void Show(string title, string message, UnityAction<bool> callback)
    {
        this.message.text = message;
        this.title.text = title;
        responseCallback = callback;

        Show();
    }

    /// <summary>
    /// After the base hide, the callback receives false whenever isTweening is not set at that
    /// point.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        if (!isTweening)
        {
            responseCallback(false);
        }
    }
}
