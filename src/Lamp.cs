using UnityEngine;
using DG.Tweening;

public class Lamp : MonoBehaviour
{
    public float leftDeviation;
    public float rightDeviation;

    public Material lightOffMaterial;
    public Material lightOnMaterial;

    public GameObject lightSource;
    public GameObject lightObject;

    float currentDeviation;
    
    // Start is called before the first frame update
    void Start()
    {
        // Seeds the swing from the starting local X angle, signed, so the first tween begins where
        // the lamp already stands.
        currentDeviation = Mathf.DeltaAngle(0f, transform.localEulerAngles.x);

        DeviateRight();
    }
    void DeviateLeft() {
        DOTween.To(() => currentDeviation, x => currentDeviation = x, leftDeviation, 2f).SetEase(Ease.InOutSine).SetLink(gameObject).OnComplete(() => { DeviateRight(); });
    }
    /// <summary>
    /// The left and right tweens chain into each other while the lamp lives, two seconds per half
    /// swing.
    /// </summary>
    public void DeviateRight() {
        DOTween.To(() => currentDeviation, x => currentDeviation = x, rightDeviation, 2f).SetEase(Ease.InOutSine).SetLink(gameObject).OnComplete(() => { DeviateLeft(); });
        
    }
    
    // Update is called once per frame
    void Update()
    {
        // Y is forced to -90 every frame, which overrides any other Y or Z rotation.
        transform.localEulerAngles = new Vector3(currentDeviation,-90,0);
    }
    public void LightOn() {
        lightObject.SetActive(true);
        lightSource.GetComponent<MeshRenderer>().sharedMaterial = lightOnMaterial;
    }
    public void LightOff() {
        lightObject.SetActive(false);
        lightSource.GetComponent<MeshRenderer>().sharedMaterial = lightOffMaterial;
    }
}
