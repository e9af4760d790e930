/*
 * Breaks an object into a cubesInRow-cubed grid of pooled cubes, then pushes every rigidbody
 * within explosionRadius outward. It fires on the E key or on the first contact with a terrain
 * tile, and hasExploded keeps it from firing twice.
 */
using System.Collections;
using UnityEngine;

public class CubeExplosion : MonoBehaviour
{
	#region public fields
	public int cubesInRow = 5;
	public float cubeSize = 0.5f;
	public float explosionForce = 50f;
	public float explosionRadius = 4f;
	public float explosionUpward = 0.4f;
	#endregion
	#region private fields
	float cubesPivotDistance;
	Vector3 cubesPivot;
	Color pieceColor;
	bool hasExploded;
	bool hasCollided;
	#endregion
	// Use this for initialization
	void Start()
	{
		// Half the grid's width, so the grid is centred on the object. With 5 cubes of 0.5 the
		// pivot is 1.25 on each axis.
		cubesPivotDistance = cubeSize * cubesInRow / 2;
		cubesPivot = new Vector3(cubesPivotDistance, cubesPivotDistance, cubesPivotDistance);
		pieceColor = GetComponent<MeshRenderer>().sharedMaterial.color;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.E) && !hasExploded)
		{
			StartCoroutine(Explode());
		}
	}

	void OnCollisionEnter(Collision collision)
	{

		if (collision.gameObject.tag == "TerrainTile" && !hasExploded)
		{
			StartCoroutine(Explode());
		}
	}

	public IEnumerator Explode()
	{
		hasExploded = true;
		for (int x = 0; x < cubesInRow; x++)
		{
			for (int y = 0; y < cubesInRow; y++)
			{
				for (int z = 0; z < cubesInRow; z++)
				{
					GameObject piece = CubeExplosionPool.Instance.GetPrimitive(cubeSize);
					piece.transform.position = transform.position + new Vector3(cubeSize * x, cubeSize * y, cubeSize * z) - cubesPivot;
					// Each piece takes the colour on its own material, not on the shared one.
					piece.GetComponent<MeshRenderer>().material.color = pieceColor;
					// Yields after each piece, so the default 125 pieces appear over 125 frames
					// and the force is applied only after all of them are placed.
					yield return null;
				}
			}
		}

		Vector3 explosionPos = transform.position;
		// The overlap test also catches the freshly placed pieces, since each pooled cube has a
		// rigidbody.
		Collider[] colliders = Physics.OverlapSphere(explosionPos, explosionRadius);
		foreach (Collider hit in colliders)
		{
			Rigidbody rb = hit.GetComponent<Rigidbody>();

			if (rb != null)
				rb.AddExplosionForce(explosionForce, transform.position, explosionRadius, explosionUpward);
		}
	}
}
