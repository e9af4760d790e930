using UnityEngine;
using DG.Tweening;

public class TunnelDoor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void Close()
    {
        // Slides the door down to local Y 200 over 2 seconds.
        transform.DOLocalMoveY(200, 2, false).SetEase(Ease.InOutCubic);
    }
    public void Open()
    {
        // Slides the door up to local Y 524, quicker than closing.
        transform.DOLocalMoveY(524, 1.2f, false).SetEase(Ease.OutQuint);
    }
    private void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject.tag == "Cart")
        {
            Close();
        }
    }
}
