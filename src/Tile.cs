/*
 * Holds a fractured tile that, once cracking is started by RPC, counts down to collapse, faster
 * the more mass rests on it. Start gives each direct FracturedChunk child a Chunk component.
 */
using UnityEngine;

public class Tile : Photon.PunBehaviour
{
    private FracturedObject fracturedObjectComponent;

    public Material crackMaterial;
    public float timeToFall = 10;
    public float destructionTimeSpeedupPerKg = 0.01f;

    private float massAbove;
    private bool isCracked;

    void Start()
    {
        fracturedObjectComponent = GetComponent<FracturedObject>();

        foreach (Transform child in transform)
        {
            if (child.gameObject.GetComponent<FracturedChunk>())
            {
                child.gameObject.AddComponent<Chunk>();
            }
        }
    }

    void Update()
    {
        if (isCracked)
        {
            if (timeToFall > 0)
            {
                // The countdown speeds up with the mass above: at the default 0.01, a massAbove of
                // 100 makes it run twice as fast, so 10 s becomes 5.
                timeToFall -= Time.deltaTime * (1 + massAbove * destructionTimeSpeedupPerKg);
            }
            else
            {
                Collapse();
            }
        }
    }

    [PunRPC]
    public void StartCracking()
    {
        fracturedObjectComponent.SingleMeshObject.GetComponent<Renderer>().material = crackMaterial;
        isCracked = true;
    }

    public void Collapse()
    {
        fracturedObjectComponent.CollapseChunks();
    }

    public void ModifyMassAbove(float mass)
    {
        // Adds the argument, so a negative value lowers the mass.
        massAbove += mass;
    }
}
