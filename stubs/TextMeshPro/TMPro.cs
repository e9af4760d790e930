// Stand-in for TextMeshPro (TMPro): TMP_Text with TextMeshProUGUI and TextMeshPro, TMP_InputField and TMP_FontAsset; they keep their text and draw nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public TMP_FontAsset font;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }

        internal override string Describe() => m_text.Length == 0 ? null : "\"" + m_text.Replace("\n", "\\n") + "\"";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : InputFieldBase<TMP_Text>
    {
        protected override void ShowText(string value) => textComponent.text = value;
    }
}
