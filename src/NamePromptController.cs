using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// This class manages the name prompt - a dialog that's shown to the user to obtain their
/// preferred name (in the "actors menu").
/// </summary>
public class NamePromptController : PopupWindow
{
    public TMP_InputField inputField;
    public Button confirmationButton;

    private UnityAction<string> onConfirmCallback;
    private string startingText;
    private int maxLength;

    protected override void Awake()
    {
        base.Awake();
        AudioManager.Instance.RegisterButton(confirmationButton);
    }

    /// <summary>
    /// Shows the name prompt with the specified callback, max name length, starting text,
    /// and a closing event.
    /// The name prompt closes when the closing event is invoked.
    /// </summary>
    public void Show(UnityAction<string> onConfirmCallback, int maxLength, string startingText, 
        UnityEvent closingEvent)
    {
        // Kept as the name to use if the field is left empty.
        this.startingText = startingText;
        inputField.text = startingText;
        this.maxLength = maxLength;
        // In TMP_InputField a limit of 0 means no limit.
        inputField.characterLimit = maxLength;

        // close the dialog on prompt closing event, listening once however often it is shown
        closingEvent.RemoveListener(Hide);
        closingEvent.AddListener(Hide);
        this.onConfirmCallback = onConfirmCallback;
        gameObject.SetActive(true);
        base.Show();
    }

    /// <summary>
    /// Invokes the on confirm callback.
    /// </summary>
    public void Confirm()
    {
        string name;

        // Only an exactly empty field falls back; whitespace is passed through as the name.
        if (inputField.text == string.Empty)
        {
            name = startingText;
        }
        else
        {
            name = inputField.text;
        }
        // Confirm doesn't close the prompt; closing is left to closingEvent.
        onConfirmCallback.Invoke(name);
    }
}
