/*
 * A gold chest item that, once clicked, plays its particles and a sound and is destroyed after the
 * particles' start lifetime. Its particles use the GoldCollider object as their trigger collider.
 * After the click, each frame moves their orbit centre to that object's position in the item's
 * local space, so they swirl toward it.
 */
using UnityEngine;

public class GoldItemController : ChestItemController
{
	private new ParticleSystem particleSystem;

	private GameObject target;
	private Collider targetCollider;
	// Start is called before the first frame update
	private void Start()
	{
		target = GameObject.Find("GoldCollider");

		particleSystem = GetComponent<ParticleSystem>();
		targetCollider = target.GetComponent<Collider>();

		particleSystem.trigger.SetCollider(0, target.GetComponent<Collider>());
	}

	// Update is called once per frame
	void Update()
	{
		if(itemClicked)
        {
			SetGoldTextLocalPosition();
		}
	}

    private void OnMouseDown()
    {
        base.OnMouseDown();
        GetComponent<ParticleSystem>().Play();
		AudioManager.Instance.Play("GoldPick");
		// The delay lets emitted particles live out their lifetime before the object and its
		// destroy callback go.
		DestroyObject();
	}

	private void SetGoldTextLocalPosition()
	{
		var inverseTargetPosition = transform.InverseTransformPoint(target.transform.position);

		var velocityOverLifetimeModule = particleSystem.velocityOverLifetime;

		velocityOverLifetimeModule.orbitalOffsetX = inverseTargetPosition.x;
		velocityOverLifetimeModule.orbitalOffsetY = inverseTargetPosition.y;
		velocityOverLifetimeModule.orbitalOffsetZ = inverseTargetPosition.z;
	}

	private Vector3 GetRandomPointInTarget()
	{
		var position = target.transform.position;

		position += new Vector3(Random.Range(-targetCollider.bounds.extents.x, targetCollider.bounds.extents.x),
								Random.Range(-targetCollider.bounds.extents.y, targetCollider.bounds.extents.y),
								Random.Range(-targetCollider.bounds.extents.z, targetCollider.bounds.extents.z));

		return position;
	}

	private void DestroyObject()
	{
		Destroy(gameObject, GetComponent<ParticleSystem>().main.startLifetime.constant);
	}
}
