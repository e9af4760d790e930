/*
 * Fills a Slider from 0 toward 1 over the time passed to ResetTimer, then deactivates its own
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpTimer : MonoBehaviour
{
    private Slider slider;

    bool IsRunning;

    float TimeElapsed, TimeToEvaluate;

    private void Awake()
    {
        slider = GetComponent<Slider>();
    }

    private void Update()
    {
        if (IsRunning)
        {         
            // The value is computed before deltaTime is added, so the bar shows the previous
            // frame's progress. With a time of 4, it reads 0.5 after about 2 seconds.
            slider.value = TimeElapsed / TimeToEvaluate;

            TimeElapsed += Time.deltaTime;
            if (TimeElapsed >= TimeToEvaluate)
            {
                StopTimer();
            }
        }

    }

    public void ResetTimer(float time)
    {
        TimeToEvaluate = time;
        TimeElapsed = 0.0f;

        IsRunning = true;
    }

    public void StopTimer()
    {
        IsRunning = false;
        // ResetTimer does not reactivate the object, so a caller must enable it again.
        gameObject.SetActive(false);
    }
}
