using UnityEngine;

/// <summary>
/// Shared easing curves for the lobby slot tweens, set on the scene object.
/// </summary>
public class EasingFunctionsHolder : Singleton<EasingFunctionsHolder>
{
    public AnimationCurve blizzardEase;
    public AnimationCurve reverseBlizzardEase;
}
