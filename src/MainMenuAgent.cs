using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Wanders a menu character over the NavMesh, picking a point within 7–11 units every 3–12 seconds
/// and switching running and idle triggers.
/// </summary>
public class MainMenuAgent : MonoBehaviour
{
    NavMeshAgent agent;
    Animator animator;

    bool IsRunning;


    public float DirectionSwitchDelay = 4;
    // Start is called before the first frame update
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();
        animator.SetTrigger("running");
        IsRunning = true;

        StartCoroutine(AgentWalk());
    }

    IEnumerator AgentWalk()
    {
        while (true)
        {
            agent.destination = RandomNavmeshLocation(Random.Range(7f, 11f));
            yield return new WaitForSeconds(DirectionSwitchDelay);
            // Only the first wait uses the inspector value; later waits are random.
            DirectionSwitchDelay = Random.Range(3f, 12f);
        }
    }

    private void Update()
    {
        if (!agent.enabled)
        {
            return;
        }

        // Vector3 == allows only a tiny tolerance, so idle fires only when the agent sits on its
        // destination.
        if (transform.position == agent.destination && IsRunning)
        {
            animator.SetTrigger("idle");
            IsRunning = false;
        }
        else if(transform.position != agent.destination && !IsRunning)
        {
            animator.SetTrigger("running");
            IsRunning = true;
        }

       
    }

    /// <summary>
    /// Generates a random Navmesh location at a random range (relative to itself)
    /// </summary>
    /// <param name="radius">The maximum radius (=radius)</param>
    public Vector3 RandomNavmeshLocation(float radius)
    {
        Vector3 randomDirection = Random.insideUnitSphere * radius;
        randomDirection += transform.position;
        NavMeshHit hit;
        Vector3 finalPosition = Vector3.zero;
        // Area mask 1 samples only the first NavMesh area; if nothing is found within radius, the
        // world origin is returned.
        if (NavMesh.SamplePosition(randomDirection, out hit, radius, 1))
        {
            finalPosition = hit.position;
        }
        return finalPosition;
    }
}
