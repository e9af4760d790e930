using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A toggle whose image shows onSprite while on and offSprite while off.
/// </summary>
public class ImageChangeToggle : Toggle
{
    public Sprite onSprite;
    public Sprite offSprite;

    protected override void Start()
    {
        base.Start();
        onValueChanged.AddListener(UpdateSprite);
        UpdateSprite(isOn);
    }

    void UpdateSprite(bool on)
    {
        image.sprite = on ? onSprite : offSprite;
    }
}
