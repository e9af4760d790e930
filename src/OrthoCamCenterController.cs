using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// The rig eases toward a point between the arena center and the targets' average. Its yaw tilts
/// with horizontal offset, and its orthographic size fits every target.
/// </summary>
public class OrthoCamCenterController : MonoBehaviour
{
    public List<Transform> targets;                       
    public float screenEdgeBuffer = 4f;             // Space between the top/bottom most target and the screen edge.
    public float minSize = 6.5f;                    // The smallest orthographics the camera can be.
    public float maxCameraDistanceFromCenter=2f;
    public float dampTime = 0.2f;
    public float maxInclination = 10f;
    public UnityAction CameraPowerUpAction;

    Camera camera;                                  // Used for changing the size of the camera.             
    float zoomSpeed;                                // Reference speed for the smooth damping of the orthographic size.
    Vector3 moveVelocity;                           // Reference velocity for the smooth damping of the position.
    Vector3 desiredPosition;                        // The position the camera is moving towards.
    Bounds terrainBounds;
    bool isTargeting=false;
    float desiredInclination;
    Vector3 rotateSpeed;


    void Awake() {
        camera=GetComponentInChildren<Camera>();
        terrainBounds = FindObjectOfType<TerrainManager>().playingFieldBounds;
        isTargeting = false;
    }
    void Start() {
        // Disables itself so Update stops until something enables it again. The calls below first
        // apply a couple of damped follow and zoom steps.
        enabled = false;
        Update();
        Move();
        Zoom();
    }

    void Update() {
        if(isTargeting) return;

        // A power-up action replaces the normal follow and zoom entirely.
        if(CameraPowerUpAction != null) {
            CameraPowerUpAction();
        } else {
            Move();   
            Zoom();
        }
    }


    private void Move() {
        // Move the camera towards a desired position.
        FindAveragePosition();
        transform.position = Vector3.SmoothDamp(transform.position, desiredPosition, ref moveVelocity, dampTime);
        CalculateInclination();
        // Pitch is fixed at 45 degrees; yaw turns at most 10 degrees per second.
        transform.rotation = Quaternion.RotateTowards(transform.rotation,Quaternion.Euler(45,desiredInclination, 0),10*Time.deltaTime);
    }
    void FindAveragePosition() {
        Vector3 averagePosition = new Vector3();
        int numTargets = 0;
        
        // Sum the position of all targets on the screen.
        for (int i = 0; i < targets.Count; i++) {
            // Skips targets that are destroyed, inactive, or outside the playing field bounds.
            if (targets[i] == null || !targets[i].gameObject.activeSelf || !terrainBounds.Contains(targets[i].position))
                continue;

            averagePosition += targets[i].position;
            numTargets++;
        }
        // Average the position by the number of targets.
        if (numTargets > 0)
            averagePosition /= numTargets;

        // Moves only 40% toward the targets. Center (0,0,0) and average (10,0,0) give (4,0,0),
        // which keeps the arena center in view.
        desiredPosition = Vector3.Lerp(terrainBounds.center, averagePosition, 0.4f);

        
    }
    void CalculateInclination() {
         // Horizontal offset as a fraction of half the field width, times three times
         // maxInclination. With maxInclination 10, the right edge gives -30 degrees, and points
         // past the edge give more.
         desiredInclination = -((desiredPosition.x- terrainBounds.center.x) / terrainBounds.extents.x) * maxInclination*3;
    }
    void Zoom() {
        // Change the size of the camera based on the distance between the targets.
        float requiredSize = FindRequiredSize();
        camera.orthographicSize = Mathf.SmoothDamp(camera.orthographicSize, requiredSize, ref zoomSpeed, dampTime);
    }

    
    /// <summary>
    /// Half-height needed to frame every target from the desired position. Vertical distance counts
    /// directly, horizontal distance is divided by aspect, then the buffer is added, and the result
    /// is never below minSize.
    /// </summary>
    float FindRequiredSize() {
        // Find the position the camera rig is moving toward in its local space.
        Vector3 desiredLocalPos = transform.InverseTransformPoint(desiredPosition);

        // Start the camera's size calculation at zero.
        float size = 0f;

        // Go through all the targets...
        for (int i = 0; i < targets.Count; i++) {
            // ... and disregard them if they are not active.
            if (targets[i] == null || !targets[i].gameObject.activeSelf || !terrainBounds.Contains(targets[i].position))
                continue;

            // Otherwise, find the position of the target in the camera's local space.
            Vector3 targetLocalPos = transform.InverseTransformPoint(targets[i].position);

            // Find the position of the target from the desired position of the camera's local space.
            Vector3 desiredPosToTarget = targetLocalPos - desiredLocalPos;

            // Choose the largest out of the current size and the distance of the target 'up' or 'down' from the camera.
            size = Mathf.Max(size, Mathf.Abs(desiredPosToTarget.y));

            // Choose the largest out of the current size and the calculated size based on the target being to the left or right of the camera.
            size = Mathf.Max(size, Mathf.Abs(desiredPosToTarget.x) / camera.aspect);
        }

        // Add the edge buffer to the size.
        size += screenEdgeBuffer;

        // Make sure the camera's size isn't below the minimum.
        size = Mathf.Max(size, minSize);

        return size;
    }
    /// <summary>
    /// Snaps position and size with no damping.
    /// </summary>
    public void SetStartPositionAndSize() {
        // Find the desired position.
        FindAveragePosition();

        // Set the camera's position to the desired position without damping.
        transform.position = desiredPosition;

        // Find and set the required size of the camera.
        camera.orthographicSize = FindRequiredSize();
    }
    /// <summary>
    /// Spins yaw a full 360 degrees every timeToMove seconds, numRounds times. Overshoot from the
    /// last frame of a round is not carried over.
    /// </summary>
    IEnumerator MoveAround(float timeToMove, int numRounds) {
        float currentTime = 0f;
        Vector3 currentAngle = transform.eulerAngles;
        while(numRounds>0) {
            while(currentTime <= timeToMove) {
                currentTime += Time.deltaTime;
                currentAngle = new Vector3(currentAngle.x, currentAngle.y + 360 * Time.deltaTime / timeToMove, currentAngle.z);
                transform.eulerAngles = currentAngle;
                yield return null;
            }
            currentTime = 0f;
            numRounds--;
        }
    }
    /// <summary>
    /// Stops normal tracking and moves to 2 units in front of and half a unit above the target over
    /// 2 s. It then looks to a random side of the target while sliding 2 units the opposite way,
    /// and zooms to 2.5 over 3.5 s.
    /// </summary>
    public void SetTarget(GameObject target, float distance) {
        isTargeting = true;
        Vector3 targetDesiredPosition=target.transform.position + target.transform.forward * 2 + target.transform.up/2;
        int direction = Random.value>0.5 ? 1 : -1;
        transform.DOMove(targetDesiredPosition, 2f).SetEase(Ease.InQuad).OnComplete(() => {
            Vector3 newLookAtPoint = direction*target.transform.right + target.transform.position;
            transform.DOLookAt(newLookAtPoint, 3f).SetEase(Ease.InOutSine);
            // Uses the camera's right axis at the moment the first move ends.
            transform.DOMove(transform.position + -direction * transform.right*2, 1.5f).SetEase(Ease.OutBack);
        });
        camera.DOOrthoSize(2.5f, 3.5f).SetEase(Ease.InOutSine);
    }
    IEnumerator KeepLookingAt(GameObject target) {
        while(target != null) {
            // Yaw is held at its current value, so only pitch follows the target, at 20 degrees
            // per second, until the target is destroyed.
            var targetRotation = Quaternion.LookRotation(target.transform.position - transform.position);
            Vector3 targetRotationEuler = targetRotation.eulerAngles;
            targetRotationEuler.y = transform.eulerAngles.y;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(targetRotationEuler), 20 * Time.deltaTime);
            yield return null;
        }
    }
    IEnumerator SmoothLookAt(Vector3 point, float duration, int direction) {
        var fromRotation = transform.rotation;
        // Recomputes the look rotation every physics step so a moving rig still ends up facing the
        // point. It always slerps from the starting rotation.
        for(var t =0.0f; t < duration; t += Time.fixedDeltaTime) {
            yield return new WaitForFixedUpdate();
            var toRotation = Quaternion.LookRotation(point-transform.position, Vector3.up);
            transform.rotation = Quaternion.Slerp(fromRotation, toRotation, t/duration);
        }
        // The steps stop short of the duration, so the last one faces the point fully.
        transform.rotation = Quaternion.LookRotation(point-transform.position, Vector3.up);
    }
}
