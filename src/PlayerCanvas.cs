using TMPro;
using UnityEngine;

/// <summary>
/// A player's label: follows its target at offset and shows the target's name; it goes when the
/// target does.
/// </summary>
public class PlayerCanvas : MonoBehaviour
{
    public TMP_Text nameText;
    public Vector3 offset = new Vector3(0f, 2f, 0f);

    public GameObject Target { get; set; }

    void LateUpdate()
    {
        if (Target == null)
        {
            Destroy(gameObject);
            return;
        }
        transform.position = Target.transform.position + offset;
        nameText.text = Target.name;
    }
}
