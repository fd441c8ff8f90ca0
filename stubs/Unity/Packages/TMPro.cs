// Stand-in for the TextMeshPro package: texts and input fields keep their values. No rendering; the preferred
// width is estimated from the text's length and font size.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public float fontSize = 36f;
        public virtual string text { get; set; } = "";
        public float preferredWidth => (text ?? "").Length * fontSize * 0.5f;
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        string value = "";

        public string text
        {
            get => value;
            set { string v = value ?? ""; if (v == this.value) return; this.value = v; onValueChanged.Invoke(v); }
        }
    }
}
