/*
 * Keeps the renderer of a chosen object and recolours its material: SetColor applies any colour,
 * and holding C turns it red.
 */
using UnityEngine;

public class MainMenuPlayerController : MonoBehaviour
{
    public GameObject playerChangeableObject;
    Renderer playerRenderer;

    public float rotationSpeed = 80;

    private void Awake()
    {
        playerRenderer = playerChangeableObject.GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.C))
        {
            playerRenderer.material.color = Color.red;
        }
    }

    public void SetColor(Color color)
    {
        playerRenderer.material.color = color;
    }


}
