using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// This class manages the info dialog - a dialog that shows information like a "valid name"
/// confirmation message.
/// </summary>
public class InfoDialog : PopupWindow
{
    public TMP_Text title;
    public TMP_Text body;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Shows the dialog with the specified title, message, the hideability flag.
    /// </summary>
    public void Show(string title, string body, bool isHideable)
    {
        this.title.text = title;
        this.body.text = body;

        if (isHideable)
        {
            // A listener is added on each hideable Show. Hide removes all runtime listeners, so
            // they don't pile up across shows.
            GetComponent<Button>().onClick.AddListener(() =>
            {
                Hide();
            });
        }
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
        // Requires a Button on the same GameObject.
        GetComponent<Button>().onClick.RemoveAllListeners();
    }
}
