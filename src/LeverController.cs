using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using CommandPattern;

/// <summary>
/// The lever tilts on a dash hit, then returns to ready over timeToReady seconds. onActivated fires at the
/// start of the tilt and onReady when it is back.
/// </summary>
public class LeverController : MonoBehaviour
{
    public float activatedXRotation;
    public float timeToReady = 10f;
    Vector3 readyRotation;
    float currentXRotation;

    public UnityEvent onActivated = new UnityEvent();
    public UnityEvent onReady = new UnityEvent();

    bool isReady = true;

    // Start is called before the first frame update
    void Start()
    {
        readyRotation = transform.localEulerAngles;
        currentXRotation = transform.localEulerAngles.x;
    }
    void OnCollisionEnter(Collision collision) {
        if(collision.gameObject.tag == "Player") {
            // If hit and dashing
            if(collision.gameObject.GetComponent<DashCommandReceiver>().isDashing && isReady) {
                // Sent to all clients so every copy animates. Each copy checks isReady itself, so
                // a repeat RPC during cooldown does nothing.
                gameObject.GetPhotonView().RPC("ChangePositionToActive", PhotonTargets.All);
                AudioManager.Instance.Play("LeverPull", 0.25f);

                if(!collision.gameObject.GetComponent<PlayerManager>().isBot) {
                    // The achievement counter is sent to the owner of the human player who hit it;
                    // bots never count.
                    PlayerAchievementListener.Instance.photonView.RPC("IncrementLeverHitCount", collision.gameObject.GetPhotonView().owner);
                }
            }
        }
    }
    [PunRPC]
    void ChangePositionToActive() {
        if(isReady) {
            // isReady clears before the tween starts, so hits during the 0.5 s swing are ignored.
            Activate();

            // Lever smoothly decelerates to activated angle.
            DOTween.To(() => currentXRotation, x => currentXRotation = x, activatedXRotation, 0.5f).SetEase(Ease.OutCubic).OnComplete(() => {
                HandleActivePositionEnter();
            });
        }
    }
    void HandleActivePositionEnter() {
        ChangePositionToReady();
    }
    // Lever comes back to the ready angle over timeToReady seconds.
    void ChangePositionToReady() {
        DOTween.To(() => currentXRotation, x => currentXRotation = x, readyRotation.x, timeToReady).SetEase(Ease.Linear).SetLink(gameObject).OnComplete(() => {
            SetReady();
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Only X animates; Y and Z stay as captured in Start.
        transform.localEulerAngles = new Vector3(currentXRotation, readyRotation.y, readyRotation.z);
    }
    public void Activate() {
        isReady = false;
        if(onActivated != null) {
            onActivated.Invoke();
        }
    }
    public void SetReady() {
        isReady = true;
        if(onReady != null) {
            onReady.Invoke();
        }
    }
}
