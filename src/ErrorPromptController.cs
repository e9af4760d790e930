using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// This class manages the error prompt - a dialog that shows bad connection and other 
/// similar errors.
/// </summary>
public class ErrorPromptController : PopupWindow
{
    public TMP_Text title;
    public TMP_Text body;
    public Button close;

    /// <summary>
    /// Relies on AudioManager.Instance existing when this popup awakes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        close.onClick.AddListener(() =>
        {
            Hide();
        });
        AudioManager.Instance.RegisterButton(close);
    }

    /// <summary>
    /// Shows the prompt with specified title and body.
    /// </summary>
    public void Show(string title, string body)
    {
        this.title.text = title;
        this.body.text = body;
        // The text is set before showing, so the first visible frame has the new content.
        base.Show();
    }
}
