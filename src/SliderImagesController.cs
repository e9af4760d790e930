/*
 * Keeps a set of toggles in step with a SnapSlider by switching one on each time the slider starts
 * snapping.
 */
using UnityEngine;

public class SliderImagesController : MonoBehaviour
{

    public ImageChangeToggle[] toggles;
    public SnapSlider slider;

    void Start()
    {
        slider.StartedLerpingToInteger += new SnapSlider.StartedLerpingToIntegerHandler(OnStartedLerping);
    }

    void OnStartedLerping(float target)
    {
        int targetInt = Mathf.RoundToInt(target);

        // Wrap-zone targets land on real toggles: toggles.Length maps to 0, and -1 maps to the
        // last index.
        if (targetInt == toggles.Length)
            targetInt = 0;
        else if (targetInt == -1)
            targetInt = toggles.Length - 1;

        toggles[targetInt].isOn = true;
    }

}
