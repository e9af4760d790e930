using UnityEngine;

/// <summary>
/// Empty placeholder; both callbacks do nothing.
/// </summary>
public class Spawner : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
