using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// This class manages the loading prompt - a dialog window that's displayed when the 
/// game's loading something (login, delete account etc).
/// </summary>
public class LoadingPromptController : MonoBehaviour
{
    public Image spinner;

    /// <summary>
    /// Activates the dialog.
    /// </summary>
    public void RaiseLoadingPrompt()
    {
        // Does no counting of its own; DialogCanvasController decides when to raise the prompt.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the loading prompt.
    /// </summary>
    public void CloseLoadingPrompt()
    {
        // Closes the prompt however many requests remain.
        gameObject.SetActive(false);
    }
}
