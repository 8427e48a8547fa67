// Stand-in for the Unity engine: UnityEngine.UI widgets (values and events, no drawing).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        internal static readonly Material defaultMaterial = new Material();
        private Material customMaterial;
        public Color color = Color.white;
        /// <summary>Without a material of its own a graphic uses the default one that all graphics share.</summary>
        public Material material { get => customMaterial ?? defaultMaterial; set => customMaterial = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public bool preserveAspect;
        public bool fillCenter = true;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool value;

        /// <summary>A change fires onValueChanged.</summary>
        public bool isOn
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => this.value = value;
    }

    /// <summary>A text input: setting text to a new value fires onValueChanged.</summary>
    public class TextInput<TSubmit, TChange> : Selectable where TSubmit : UnityEvent<string>, new() where TChange : UnityEvent<string>, new()
    {
        public TSubmit onEndEdit = new TSubmit();
        public TChange onValueChanged = new TChange();
        private string value = "";

        public string text
        {
            get => value;
            set
            {
                value ??= "";
                if (this.value == value) return;
                this.value = value;
                onValueChanged?.Invoke(value);
            }
        }

        public void SetTextWithoutNotify(string input) => value = input ?? "";
    }

    public class InputField : TextInput<InputField.SubmitEvent, InputField.OnChangeEvent>
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public float verticalNormalizedPosition = 1f;
    }

    public class Dropdown : Selectable { }

    /// <summary>Places its active children one under another, the first at its own origin, each frame.</summary>
    public class VerticalLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// Padding, spacing, alignment and child sizing are ignored here, unlike Unity's group:
        /// each active child is stepped down by its sizeDelta.y, so heights 30 and 20 place
        /// children at y 0 and -30.
        /// </summary>
        private void LateUpdate()
        {
            float y = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3(child.localPosition.x, y, child.localPosition.z);
                y -= child is RectTransform rt ? rt.sizeDelta.y : 0;
            }
        }
    }
}
