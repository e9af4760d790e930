using UnityEngine;

/// <summary>
/// Sits above its parent and looks down at it, so it must be placed as a child of the object it
/// shows.
/// </summary>
public class ShowcaseCameraController : MonoBehaviour
{
    private Transform target;
    private Camera controlledCamera;
    public float upTargetTranslation = 0.3f;
    public float distance = 2f;
    public float lookAngle = 45f;
    public float moveSpeedDegPerSec = 4;
    void Awake()
    {
        target = transform.parent;
        controlledCamera = GetComponent<Camera>();
        SetTexture();
        SetStartingPosition();
    }
    public void SetTexture()
    {
        // Makes a fresh copy of the assigned render texture so this camera stops sharing it; needs
        // a texture already assigned.
        controlledCamera.targetTexture = new RenderTexture(controlledCamera.targetTexture);
    }
    private void SetStartingPosition()
    {
        //Start position on top of target
        transform.position = target.position;
        transform.position += Vector3.up * distance;
        // Rotating about world X tilts the camera lookAngle degrees off vertical, keeping its
        // distance from the pivot.
        transform.RotateAround(target.position + Vector3.up * upTargetTranslation, Vector3.right, lookAngle);
        transform.LookAt(target.position + Vector3.up * upTargetTranslation);
    }
}
