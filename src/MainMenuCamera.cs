using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Forwards position-reached calls to UnityEvents wired in the inspector.
/// </summary>
public class MainMenuCamera : MonoBehaviour
{
    public UnityEvent onChestViewingPositionEvent = new UnityEvent();
    public UnityEvent onStandardPositionEvent = new UnityEvent();

    /// <summary>
    /// Call when reaches chest viewing position
    /// </summary>
    public void OnChestViewingPosition()
    {
        if (onChestViewingPositionEvent != null)
        {
            onChestViewingPositionEvent.Invoke();
        }
    }

    /// <summary>
    /// Call when reaches standard positon
    /// </summary>
    public void OnStandardPosition()
    {
        if (onStandardPositionEvent != null)
        {
            onStandardPositionEvent.Invoke();
        }
    }

}
