/*
 * Moves an item that came out of a chest to a display point in front of the camera and spins it
 * there, and reports its destruction to whatever registered through Initialize.
 * GotoDisplayPosition detaches the item, flies it along a curved path and starts DisplayRotate.
 * DisplayRotate spins it with a slowing speed factor, then hands over to RotateToIdentity to
 * settle it upright. Subclasses read itemClicked, set on a click, to react to being picked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ChestItemController : MonoBehaviour
{
    public float bendFactor = 0;
    public Vector3 bendDirection = Vector3.up;
    public Vector3 rotationPerSec = new Vector3(0, 90, 0);
    private Vector3 startingPosition;
    private Vector3 endPosition;
    private Vector3 bendPosition;
    private UnityAction onDestroyCallback;

    protected bool itemClicked;

    public void Initialize(UnityAction onDestroyCallback)
    {
        // Destruction is how the owner learns the item was taken; ChestController counts these
        // calls.
        this.onDestroyCallback += onDestroyCallback;
    }

    private void OnDestroy()
    {
        if (onDestroyCallback != null)
        {
            onDestroyCallback();
        }
    }
    
    public IEnumerator GotoDisplayPosition(Vector2 viewportPosition, float distanceFromCamera, float travelTime)
    {
        yield return new WaitForSeconds(.5f);

        transform.SetParent(null);
        transform.rotation = Quaternion.identity;
        
        startingPosition = transform.position;
        endPosition =
            Camera.main.ViewportToWorldPoint(new Vector3(viewportPosition.x, viewportPosition.y, distanceFromCamera));
        // The curve's control point sits bendFactor along bendDirection from the start; with the
        // default bendFactor of 0 it equals the start point.
        bendPosition = startingPosition + bendDirection * bendFactor;


        var startTime = Time.time;

        StartCoroutine(DisplayRotate(travelTime));
        
        while (startTime + travelTime >= Time.time)
        {
            // The elapsed fraction, clamped to 0..1, goes through MovementHelper's easing before
            // it serves as the curve parameter.
            float t = MovementHelper.EaseOutElastic(
                MovementHelper.InEase(Mathf.Clamp01((Time.time - startTime) / travelTime))
            );
            transform.position = MovementHelper.GetSquareBezierPosition(
                startingPosition, 
                bendPosition,
                endPosition, 
                t);
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator DisplayRotate(float duration)
    {
        float rotationFactor = 10;
        var startTime = Time.time;
        float currentRotationFactor = rotationFactor;
        while (currentRotationFactor > 2)
        {
            // The factor goes from 10 to 2 over duration, and the loop stops once it reaches 2.
            currentRotationFactor = Mathf.Lerp(rotationFactor, 2, (Time.time - startTime) / duration);
            transform.Rotate(rotationPerSec * Time.deltaTime * currentRotationFactor);
            yield return new WaitForEndOfFrame();
        }
        
        StartCoroutine(RotateToIdentity(currentRotationFactor));
    }

    private IEnumerator RotateToIdentity(float remainingRotationFactor)
    {
        var startingRotation = transform.rotation.eulerAngles;
        Vector3 targetRotation = new Vector3(0, 360, 0);

        // Both step sizes use the first frame's deltaTime and then stay fixed. With rotationPerSec
        // (0,90,0), factor 2 and deltaTime 0.016, steps shrink from 2.88 to 0.864 degrees as the
        // angles near (0,360,0).
        var startingSpeed = rotationPerSec.magnitude * Time.deltaTime * remainingRotationFactor;
        var endSpeed = .3f * rotationPerSec.magnitude * Time.deltaTime * remainingRotationFactor;
        var currentRotation = startingRotation;
        while (currentRotation != targetRotation)
        {
            var positionRatio = ((currentRotation - startingRotation).magnitude) / ((targetRotation - startingRotation).magnitude);
            currentRotation = Vector3.MoveTowards(currentRotation, targetRotation, Mathf.Lerp(startingSpeed, endSpeed, positionRatio));
            transform.rotation = Quaternion.Euler(currentRotation);
            yield return new WaitForEndOfFrame();
        }
    }
    
    protected void OnMouseDown()
    {
        itemClicked = true;
    }
}
