using System.Collections;
using UnityEngine;
using TMPro;

public class GoldPanel : MonoBehaviour
{
    public TMP_Text goldAmountText;
    private RectTransform rectTransform; // hede sentene hit olunca animasyon icin gerekli
    public float hitGrowSpeed = 0.2f;
    public float hitGrowTime = 0.05f;
    public float shrinkingSpeed = 0.4f;

    // Use this for initialization
    void Start()
    {
        // Both StartGrow and UpdateGoldText are bound to the child's collision event, so each
        // particle hit enlarges the panel and adds one to the count.
        rectTransform = GetComponent<RectTransform>();

        // gold panel child'i olan goldparticle'ine bir event bind ediliyor, her ona particle collidera hastgi zaman on trigger event'i calisiyor bu event sayesinde ise eventte dutuklari function calisiyor
        GetComponentInChildren<GoldUICollider>().particleCollissionEvent.AddListener(StartGrow);

        // gold panel child'i olan goldparticle'ine bir event bind ediliyor, her ona particle collidera hastgi zaman on trigger event'i calisiyor bu event sayesinde ise eventte dutuklari function calisiyor
        GetComponentInChildren<GoldUICollider>().particleCollissionEvent.AddListener(UpdateGoldText);
    }

    // Update is called once per frame
    void Update()
    {
        // panel scale etme islemleri
        if (rectTransform.localScale.magnitude > Vector3.one.magnitude)
        {
            // Shrinks toward scale 1 at shrinkingSpeed per second, only while larger than one.
            rectTransform.localScale = Vector3.MoveTowards(rectTransform.localScale, Vector3.one, shrinkingSpeed * Time.deltaTime);
        }
    }

    private void StartGrow()
    {
        StartCoroutine(HitGrow());
    }

    /// <summary>
    /// Grows for hitGrowTime seconds, about 0.2 * 0.05 = 0.01 per hit with the defaults;
    /// overlapping hits run several coroutines that stack.
    /// </summary>
    private IEnumerator HitGrow()
    {
        float startTime = Time.time;
        while (Time.time < startTime + hitGrowTime)
        {
            rectTransform.localScale += (Vector3.one * hitGrowSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }

    private void UpdateGoldText()
    {
        // The text must always hold an integer, or int.Parse throws.
        goldAmountText.text = (int.Parse(goldAmountText.text) + 1).ToString();
    }
}
