/*
 * Runs a tappable loot chest: after spawning it falls briefly with its spring slack, and each tap
 * on it pushes it and counts toward tapsToOpen. The tap that reaches tapsToOpen asks the PlayFab
 * cloud script unlockChest for granted items. Those items are spawned in the chest's slots and
 * flown to evenly spaced points on screen, and each one reports back when its object is destroyed.
 * Once every spawned item has reported, the registered open callback runs and the chest destroys
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
public class ChestController : MonoBehaviour
{
	/// <summary>
	/// Slots are used front to back and removed as items fill them, so the chest holds at most as
	/// many items as this list had entries.
	/// </summary>
	public List<Transform> freeContentPositions;
	private Rigidbody rigidbody;
	private Collider collider;
	private new Animation animation;
	
	private int amountTapped;

	private Transform startingTransform;

	private UnityAction onChestOpenedCallback;

	private float takenItems;

	private List<GameObject> contents = new List<GameObject>();

	public int tapsToOpen = 4;

	public float tapForce = 100;
	public float itemTravelTime = 2;
	public float itemDistanceFromCamera = 2;

	private void Start()
	{
		rigidbody = GetComponent<Rigidbody>();
		collider = GetComponent<Collider>();
		animation = GetComponent<Animation>();

		startingTransform = transform;

		StartCoroutine(Fall());
	}


    public void SetOnOpenCallback(UnityAction onChestOpenedCallback)
	{
        this.onChestOpenedCallback += onChestOpenedCallback;
	}

	private void OnMouseDown()
	{
		Shake();
		amountTapped++;
		// Equality rather than >= means Open runs once; later taps only shake the chest, unless
		// the unlock failed.
		if (amountTapped == tapsToOpen)
		{
			Open();
		}
	}

	/// <summary>
	/// Zeroes the spring for about one second, checked every half second, so the chest drops
	/// freely. It then re-anchors the spring where the chest ended up and restores its stiffness.
	/// </summary>
	private IEnumerator Fall()
	{
		var springJoint = GetComponent<SpringJoint>();
		var startingSpring = springJoint.spring;
		springJoint.spring = 0;

		var startTime = Time.time;
		var fallTime = 1f;

		while (startTime + fallTime > Time.time)
		{
			yield return new WaitForSeconds(.5f);
		}
		
		springJoint.connectedAnchor = transform.TransformPoint(springJoint.anchor);
		
		springJoint.spring = startingSpring;
	}

	private void Open()
	{
		PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
		{
			FunctionName = "unlockChest",
			GeneratePlayStreamEvent = true
		}, OnUnlockSuccess, OnUnlockError);
	}
	
	private void OnUnlockSuccess(ExecuteCloudScriptResult result)
	{
		// FunctionResult arrives as an untyped object; serializing it and deserializing it again
		// turns it into the item list.
		var desObject = 
			JsonWrapper.DeserializeObject<List<ItemInstance>>(
				JsonWrapper.SerializeObject(result.FunctionResult));

		FillChest(desObject);

		animation.Play();
		
		ReleaseContents();
	}

	private void FillChest(List<ItemInstance> grantedItems)
	{
		// Items beyond the slot count are skipped with a warning: 3 granted items and 2 slots
		// spawn 2 items.
		for (int i = 0; i < grantedItems.Count; i++)
		{
			if (freeContentPositions.Count > 0)
			{
				GameObject itemToSpawn = PlayfabItemMapper.Instance.GetChestContent(grantedItems[i].ItemId);
				// Place objects in predetermined locations
				itemToSpawn.transform.position = freeContentPositions[0].transform.position;
				
				// Make sure OnItemTaken is triggered when the item is taken
				itemToSpawn.GetComponent<ChestItemController>().Initialize(OnItemTaken);
				
				contents.Add(itemToSpawn);
				freeContentPositions.RemoveAt(0);
			}
			else
			{
				Debug.LogWarning("Chest has too little designated spaces to spawn given items");
			}
		}
	}

	private void OnUnlockError(PlayFabError error)
	{
		Debug.Log("Error");
		// The next tap asks again.
		amountTapped = tapsToOpen - 1;
	}

	private void Shake()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (collider.Raycast(ray, out hit, Mathf.Infinity))
		{
			// A radius of 0 applies the full force however far the hit point is.
			rigidbody.AddExplosionForce(tapForce, hit.point, 0, 1);
			AudioManager.Instance.Play("UnlockChest");
		}
	}

	private void ReleaseContents()
	{
		Vector2[] itemFinalPositions = GetItemFinalPositions();
		for (var index = 0; index < contents.Count; index++)
		{
			StartCoroutine(contents[index].GetComponent<ChestItemController>().GotoDisplayPosition(itemFinalPositions[index], itemDistanceFromCamera, itemTravelTime));
		}
	}

	private Vector2[] GetItemFinalPositions()
	{
		// Spreads items along the horizontal middle of the viewport, in the same index order as
		// contents: with 3 items x is 0.25, 0.5 and 0.75.
		Vector2[] displayPositions = new Vector2[contents.Count];

		for (var i = 0; i < displayPositions.Length; i++)
		{
			displayPositions[i] = new Vector2((i + 1f) / (contents.Count + 1), 0.5f);
		}
		
		return displayPositions;
	}
	
	private void OnItemTaken()
	{
		takenItems++;

		if (takenItems == contents.Count)
		{
			OnAllItemsTaken();
		}
	}
	
	private void OnAllItemsTaken()
	{
		// A callback must already be registered through SetOnOpenCallback, since the delegate is
		// invoked without a null check.
		onChestOpenedCallback();
		Destroy(this.gameObject);
	}
}
