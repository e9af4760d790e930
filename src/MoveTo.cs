using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using CommandPattern;

/// <summary>
/// Steers the ram along a NavMesh path by turning left or right; the path is recomputed at most
/// once per pathCalculationPediod.
/// </summary>
public class MoveTo : MonoBehaviour
{
    public float rotateSpeed = 150f;
    public float pathCalculationPediod = 0.5f;

    public bool showPath;
    SimpleRotate rotateLeft;
    SimpleRotate rotateRight;

    NavMeshPath path;
    float timeSinceLastPathCalculation;
    bool wantsToGoDown;

    private void Start()
    {
        path = new NavMeshPath();
        rotateLeft = new SimpleRotate(gameObject, SimpleRotate.Direction.left, rotateSpeed);
        rotateRight = new SimpleRotate(gameObject, SimpleRotate.Direction.right, rotateSpeed);
    }

    /// <summary>
    /// The path is refreshed only after the period has passed and the target lies within 1 unit of
    /// the NavMesh. Otherwise the old path is kept and the timer keeps running, so the next call
    /// retries. Area mask -1 accepts every area.
    /// </summary>
    public void CalculatePath(Transform target, bool onLowerLevel)
    {
        if (timeSinceLastPathCalculation >= pathCalculationPediod)
        {
            if (NavMesh.SamplePosition(target.position, out NavMeshHit hit, 1f, -1))
            {
                NavMesh.CalculatePath(transform.position, hit.position, -1, path);
                timeSinceLastPathCalculation = 0f;
            }
        }
        // The timer advances once per call, so the period only means seconds if the caller calls
        // this every frame.
        timeSinceLastPathCalculation += Time.deltaTime;
        wantsToGoDown = onLowerLevel;
    }

    public void TurnTowardsPath()
    {
        if (path != null && path.corners.Length >= 2) // wszystko bedzie (0,0,0) dopoki navmesh nie zdaza sie zaladowac
        {
            // Corner 0 is the start position, so corner 1 is the next waypoint. Steering stops
            // within 0.5 units of the last corner.
            if (Vector3.Distance(transform.position, path.corners[path.corners.Length - 1]) > 0.5f)
                Navigate(path.corners[1]);
        }
    }

    //animacja skoku w dol
    public IEnumerator Jump(Vector3 target)
    {
        if (wantsToGoDown) //zeby nie skakac do gory - w dol tylko
        {
            // Unscaled time, so the jump lasts 1.25 real seconds even during bullet time.
            float jumpTime = 1.25f;
            while (jumpTime > 0)
            {
                Navigate(target); //komenda na wskazanie wspolrzednej ptaszka i podaza w siste wspolrzedne
                jumpTime -= Time.unscaledDeltaTime;
                yield return null;
            }
        }
    }

    public void OnDrawGizmos()
    {
        if (showPath && path.corners.Length >= 2 
            && PunBehaviourSingleton<GameplayController>.Instance.gameState == GameplayController.GameState.GameRunning)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(path.corners[1], 0.3f);

            Vector3 previousCorner = transform.position;
            for (int i = 0; i < path.corners.Length; i++)
            {
                 Gizmos.color = Color.cyan;
                Gizmos.DrawLine(previousCorner, path.corners[i]);
                previousCorner = path.corners[i];
            }
        }
    }

    public float PathLength() //dlugosc sciezki z ostatniej znanej wspolrzednej podmienianej na jego wspolrzedna do polozenia docelowego
    {
        // Sum of segment lengths. Corners (0,0,0), (3,0,0), (3,0,4) give 3 + 4 = 7. Fewer than two
        // corners give 0.
        float pathLength = 0;
        if (path.corners.Length >= 2)
            for (int i = 0; i < path.corners.Length - 1; ++i)
                pathLength += Vector3.Distance(path.corners[i], path.corners[i + 1]);
        return pathLength;
    }

    void Navigate(Vector3 target) //wskazuje w polu widzenia w ktora strone patrzy ptaszek
    {
        // Positive when the target is left of forward. The 10 degree dead zone keeps the ram from
        // twitching when it is roughly aligned.
        float angleY = Vector3.SignedAngle(target - transform.position, transform.forward, transform.up);
        if (angleY > 10f)
            rotateLeft.Execute();
        else if (angleY < -10f)
            rotateRight.Execute();
    }
}
