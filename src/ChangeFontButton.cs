/*
 * Swaps the font of a linked TextMeshPro label while the button is held: pressedFont on pointer
 * down and activeFont on pointer up, with the base Button press handling kept.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ChangeFontButton : Button {
    public TMP_Text text;
    public TMP_FontAsset activeFont;
    public TMP_FontAsset pressedFont;

    protected override void Start() {
        base.Start();
    }

    public override void OnPointerDown(PointerEventData eventData) {
        base.OnPointerDown(eventData);
        text.font = pressedFont;
    }

    public override void OnPointerUp(PointerEventData eventData) {
        base.OnPointerUp(eventData);
        text.font = activeFont;
    }
}
