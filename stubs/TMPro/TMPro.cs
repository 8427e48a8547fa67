// Stand-in for TextMesh Pro: texts and the input field (values and events, no drawing).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float alpha { get => color.a; set => color.a = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : TextInput<TMP_InputField.SubmitEvent, TMP_InputField.OnChangeEvent>
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
    }
}
