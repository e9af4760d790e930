using UnityEngine;

/// <summary>
/// Marks the HUD's kills panel (GUIManager.KillsPanel); the panel's texts are filled by GUIManager.
/// </summary>
public class KillsPanelControler : MonoBehaviour
{
}
