/*
 * Moves the object toward a target point each frame, while the master client alone picks random
 * targets and spawns a networked BirdPoo at the object's position on fixed periods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class CharacterSelect : MonoBehaviour
{
    private int selection;
    public GameObject PayloadPrefab;
    public List<GameObject> models = new List<GameObject>();
    private Vector3 Target;
    public float SwitchTargetPeriod = 5f;
    public float PayloadDropPeriod = 7.6f;

    private void Start()
    {
        models[0].SetActive(true);
        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(SwitchTarget());
            StartCoroutine(DropPayload());
        }
    }
    private void Update()
    {
        // Scaling by deltaTime gives a speed of 2 units per second at any frame rate.
        transform.position = Vector3.MoveTowards(transform.position, Target, Time.deltaTime*2);
        transform.LookAt(Target);
    }

    IEnumerator SwitchTarget()
    {
        while (true)
        {
            // Height uses the integer overload of Random.Range, so it is 5, 6 or 7.
            Target = Vector3.Scale(Utils.RandomVectorInBox(18,0), new Vector3(1,0,1)) + new Vector3(-2,Random.Range(5,8),-2);
            yield return new WaitForSeconds(SwitchTargetPeriod);

        }
    }
    IEnumerator DropPayload()
    {
        while (true)
        {
            // Waiting before the first spawn means nothing drops until one full period has passed.
            yield return new WaitForSeconds(PayloadDropPeriod);
            PhotonNetwork.Instantiate("BirdPoo", transform.position, Quaternion.identity, 0);   
        }
    }
}
