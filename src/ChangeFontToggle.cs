/*
 * Keeps a TextMeshPro label's font in step with the toggle's state through a listener added in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ChangeFontToggle : Toggle {
    public TMP_Text text;
    public TMP_FontAsset activeFont;
    public TMP_FontAsset inactiveFont;

    protected override void Start() {
        base.Start();
        onValueChanged.AddListener((bool selected) => {
            // When the toggle is on the label shows inactiveFont; when it is off it shows
            // activeFont.
            text.font = isOn ? inactiveFont : activeFont;
        });
    }
}
