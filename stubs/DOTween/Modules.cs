// Stand-in for DOTween's modules (DG.Tweening): the UI (Graphic: Image, Text, TMP_Text) and Camera shortcuts.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration);
        /// <summary>Tweens the alpha only.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => DOTween.Make(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
    }

    public static partial class ShortcutExtensions
    {
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
            => DOTween.Make(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);
    }
}
