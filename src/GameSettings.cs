using UnityEngine;
using DG.Tweening;

//  We don't use static class in case we want to save these settings
public class GameSettings
{
    bool _IsMusicOn = true;
    public bool IsMusicOn
    {
        get
        {
            return _IsMusicOn;
        }
        set
        {
            _IsMusicOn = value;
            // Fades from the current volume rather than from 0 or 1, so toggling mid-fade
            // continues smoothly from where it is.
            if (value)
                DOTween.To(x => AudioManager.Instance.musicSourceVolume = x, AudioManager.Instance.musicSourceVolume, 1, 0.75f);
            else
                DOTween.To(x => AudioManager.Instance.musicSourceVolume = x, AudioManager.Instance.musicSourceVolume, 0, 0.75f);
        }
    }

    public GameSettings()
    {

    }
}
