using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Pool of cube primitives for CubeExplosion, reached through the static Instance that the last
/// Awake sets.
/// </summary>
public class CubeExplosionPool : MonoBehaviour
{

	public static CubeExplosionPool Instance;
	#region public fields
	public int primitivesCount;
	#endregion
	#region pool
	public List<GameObject> primitivesPool;
	#endregion
	// Use this for initialization
	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		InitializeObjectPool();
	}

	private void InitializeObjectPool()
	{
		primitivesPool = new List<GameObject>();
		for (int i = 0; i < primitivesCount; i++)
		{
			primitivesPool.Add(CreatePiece());
		}
	}

	GameObject CreatePiece()
	{
		var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
		go.SetActive(false);
		go.AddComponent<Rigidbody>();
		// A fixed layer number, not a looked-up name, so a change to the layer list has to update
		// it too.
		go.gameObject.layer = 13;
		go.AddComponent<DestroyWithScaleChange>();
		go.transform.parent = gameObject.transform;
		return go;
	}

	public GameObject GetPrimitive(float size)
	{
		for (int i = 0; i < primitivesPool.Count; i++)
		{
			// An inactive piece counts as free, so a cube is returned to the pool by deactivating
			// it.
			if (!primitivesPool[i].activeInHierarchy)
			{
				primitivesPool[i].transform.localScale = new Vector3(size, size, size);
				// Mass matches size, so smaller cubes fly further under the same explosion force.
				primitivesPool[i].GetComponent<Rigidbody>().mass = size;
				primitivesPool[i].SetActive(true);
				return primitivesPool[i];
			}
		}
		// If the pool is exhausted it grows by one inactive piece, the only free one, which the
		// loop above then sizes and hands out.
		primitivesPool.Add(CreatePiece());
		return GetPrimitive(size);

	}
}
