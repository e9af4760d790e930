/*
 * Spins a projector indicator every frame and, while it sits more than 3 units from its parent,
 * grows the projection toward maxSize.
 */
using UnityEngine;

public class Indicator:MonoBehaviour {
    public Projector projector;
    public float rotSpeed=5f;
    public float maxSize = 0.8f;
 
    void Awake() {

    }
    void Update() {
        transform.Rotate(new Vector3(0, 0, rotSpeed));

        if(Vector3.Distance(transform.parent.transform.position, transform.position) > 3f) {
            // Lerp by deltaTime closes part of the gap each frame rather than snapping.
            projector.orthographicSize = Mathf.Lerp(projector.orthographicSize, maxSize, Time.deltaTime);
        } else {
            projector.orthographicSize = 0.6f;
        }
    }
    private void OnEnable() {
        transform.position = transform.parent.position;
        projector.orthographicSize = 0.6f;
    }
}
