// Stand-in for the blob shadow asset: BlobShadow, the shadow's data (what it follows and whether it shows).
using UnityEngine;

public class BlobShadow : MonoBehaviour
{
    public Transform _parent;
    public bool shouldBeVisible = true;
}
