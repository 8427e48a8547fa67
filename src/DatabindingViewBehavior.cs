/*
 * Pushes named values into Unity UI elements. A subclass fills databindings in
 * PrepareDataBindings, usually from serialized binding fields, and then calls InitDataBindings
 * once so that bindings which wire events or capture state can do so. After that, a caller passes
 * a key and a typed value to one of the UpdateValue overloads. Each overload scans the list, picks
 * the entries whose name equals the key, checks each entry's BindingType and casts it to the
 * matching binding class, whose set writes the value to its component. A key that matches no
 * entry, or an entry whose type does not fit the value's type, is ignored without error.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Add this to a script you want to use UpdateValueMethods
/// </summary>
public abstract class DatabindingViewBehavior : MonoBehaviour
{
    /// <summary>
    /// Base of the bindings. name is the lookup key for UpdateValue, getType tells UpdateValue
    /// which concrete class to cast to, and InitDataBindings calls Init once. Serializable lets the
    /// Unity inspector show and store the fields of each subclass.
    /// </summary>
    [Serializable]
    public abstract class DataBindingBase
    {
        /// <summary>
        /// Each value maps to exactly one binding class below, and the UpdateValue casts depend on
        /// that match. A new binding class needs its own value here and a branch in the overload
        /// for its value type.
        /// </summary>
        public enum BindingType
        {
            None,
            StringToText,
            StringToTMPText,
            StringToTMPInput,
            FloatToTMPInput,
            BoolToTMPInputColor,
            BoolToButtonInteractable,
            BoolToGameObjectActive,
            SpriteListToListViewIconsSource,
            SpriteToImage
        }

        /// <summary>
        /// Compared by exact, case-sensitive string equality in UpdateValue. Several bindings may
        /// share a name, and each of them is then updated.
        /// </summary>
        public string name;

        public abstract BindingType getType();

        public abstract void Init();
    }

    [Serializable]
    public class DataBindingStringToText : DataBindingBase
    {
        public Text label;

        public void set(string value)
        {
            label.text = value;
        }

        public override BindingType getType()
        {
            return BindingType.StringToText;
        }

        public override void Init()
        {
        }
    }

    [Serializable]
    public class DataBindingStringToTMPText : DataBindingBase
    {
        public TextMeshProUGUI label;

        public void set(string value)
        {
            label.text = value;
        }

        public override BindingType getType()
        {
            return BindingType.StringToTMPText;
        }

        public override void Init()
        {
        }
    }

    [Serializable]
    public class DataBindingStringToTMPInput : DataBindingBase
    {
        public TMP_InputField input;

        /// <summary>
        /// Init assigns these two event objects over the input field's own, so only listeners set
        /// up on this binding stay in effect.
        /// </summary>
        public TMP_InputField.OnChangeEvent onValueChanged;
        public TMP_InputField.SubmitEvent onEndEdit;

        public override void Init()
        {
            if (input == null)
            {
                Debug.LogError("Databinding incomplete, TMP_InputField input missing");
            }

            input.onValueChanged = onValueChanged;
            input.onEndEdit = onEndEdit;
        }

        public void set(string value)
        {
            input.text = value;
        }

        public override BindingType getType()
        {
            return BindingType.StringToTMPInput;
        }
    }

    [Serializable]
    public class DataBindingFloatToTMPInput : DataBindingBase
    {
        public TMP_InputField input;
        /// <summary>
        /// Custom numeric format used by set, applied with the current culture's separators. With
        /// "##.###", 3.14159 gives "3.142", and 0 gives an empty string because the # digits are
        /// optional.
        /// </summary>
        public string format = "##.###";

        public TMP_InputField.OnChangeEvent onValueChanged;
        public TMP_InputField.SubmitEvent onEndEdit;

        public override void Init()
        {
            if (input == null)
            {
                Debug.LogError("Databinding incomplete, TMP_InputField input missing");
            }

            input.onValueChanged = onValueChanged;
            input.onEndEdit = onEndEdit;
        }

        public void set(float value)
        {
            input.text = value.ToString(format);
        }

        public override BindingType getType()
        {
            return BindingType.FloatToTMPInput;
        }
    }

    [Serializable]
    public class DataBindingBoolToTMPInputBackgroundColor : DataBindingBase
    {
        public TMP_InputField input;

        public Color BackgrouundWhenTrue = Color.red;
        /// <summary>
        /// Captured from the field's Image in Init, so set(false) restores whatever colour the
        /// background had then. If Init has not run, it keeps the default Color, which is
        /// transparent black.
        /// </summary>
        private Color BackgrouundWhenFalse;

        public override void Init()
        {
            if (input == null)
            {
                Debug.LogError("Databinding incomplete, TMP_InputField input missing");
            }

            BackgrouundWhenFalse = input.GetComponent<Image>().color;
        }

        public void set(bool value)
        {
            if (value)
            {
                input.GetComponent<Image>().color = BackgrouundWhenTrue;
            }
            else
            {
                input.GetComponent<Image>().color = BackgrouundWhenFalse;
            }
        }

        public override BindingType getType()
        {
            return BindingType.BoolToTMPInputColor;
        }
    }

    [Serializable]
    public class DataBindingSpriteToImage : DataBindingBase
    {
        public Image image;

        public void set(Sprite sprite)
        {
            if (image.sprite)
            {
                image.sprite = null;
            }

            image.sprite = sprite;
        }

        public override BindingType getType()
        {
            return BindingType.SpriteToImage;
        }

        public override void Init()
        {
        }
    }

    [Serializable]
    public class DataBindingBoolToButtonInteractable : DataBindingBase
    {
        public Button button;

        public void set(bool value)
        {
            button.interactable = value;
        }

        public override BindingType getType()
        {
            return BindingType.BoolToButtonInteractable;
        }

        public override void Init()
        {
        }
    }

    [Serializable]
    public class DataBindingBoolToGameObjectActive : DataBindingBase
    {
        public GameObject gameObject;
        public bool inverted;

        public void set(bool value)
        {
            // With inverted on, true deactivates the object and false activates it.
            gameObject.SetActive(inverted ? !value : value);
        }

        public override BindingType getType()
        {
            return BindingType.BoolToGameObjectActive;
        }

        public override void Init()
        {
        }
    }

    [Serializable]
    public class DataBindingSpriteListToListViewIconsSource : DataBindingBase
    {
        public ListViewIcons listViewIcons;

        /// <summary>
        /// Replaces the widget's items. It clears an existing DataSource or creates one if there is
        /// none, then adds one item per entry, in list order, using the sprite as the icon and its
        /// name as the label. Each element must be a Sprite, or the cast throws.
        /// </summary>
        public void set(List<object> spriteList)
        {
            if (listViewIcons.DataSource != null)
            {
                if (listViewIcons.DataSource.Count > 0)
                {
                    listViewIcons.DataSource.Clear();
                }
            }
            else
            {
                listViewIcons.DataSource = new ObservableList<ListViewIconsItemDescription>();
            }

            for (int i = 0; i < spriteList.Count; i++)
            {
                var listViewIconsItemDescription = new ListViewIconsItemDescription();
                listViewIconsItemDescription.Icon = (Sprite) spriteList[i];
                listViewIconsItemDescription.Name = ((Sprite) spriteList[i]).name;
                listViewIcons.DataSource.Add(listViewIconsItemDescription);
            }
        }

        public override BindingType getType()
        {
            return BindingType.SpriteListToListViewIconsSource;
        }

        public override void Init()
        {
        }
    }

    /// <summary>
    /// Filled by the subclass in PrepareDataBindings. While it is null, every UpdateValue returns
    /// without effect.
    /// </summary>
    public List<DataBindingBase> databindings;

    protected abstract void PrepareDataBindings();

    /// <summary>
    /// Calls Init on each binding in list order. Call it after databindings is filled and before
    /// the first UpdateValue, because some set methods rely on state that Init sets up.
    /// </summary>
    protected void InitDataBindings()
    {
        foreach (DataBindingBase databinding in databindings)
        {
            databinding.Init();
        }
    }

    /// <summary>
    /// Covers the three string bindings. Every matching entry is updated, not just the first.
    /// </summary>
    public void UpdateValue(string key, string value)
    {
        if (databindings == null)
            return;

        foreach (DataBindingBase databinding in databindings)
        {
            // Equals is called on key, so a null key throws here instead of matching nothing.
            if (key.Equals(databinding.name))
            {
                if (databinding.getType() == DataBindingBase.BindingType.StringToText)
                {
                    ((DataBindingStringToText) databinding).set(value);
                }
                else if (databinding.getType() == DataBindingBase.BindingType.StringToTMPText)
                {
                    ((DataBindingStringToTMPText) databinding).set(value);
                }
                else if (databinding.getType() == DataBindingBase.BindingType.StringToTMPInput)
                {
                    ((DataBindingStringToTMPInput) databinding).set(value);
                }
            }
        }
    }

    public void UpdateValue(string key, int value)
    {
        if (databindings == null)
            return;

        foreach (DataBindingBase databinding in databindings)
        {
            if (key.Equals(databinding.name))
            {
                databinding.getType();
            }
        }
    }

    /// <summary>
    /// Only FloatToTMPInput takes a float, and the text shown depends on that binding's format
    /// string.
    /// </summary>
    public void UpdateValue(string key, float value)
    {
        if (databindings == null)
            return;

        foreach (DataBindingBase databinding in databindings)
        {
            if (key.Equals(databinding.name))
            {
                if (databinding.getType() == DataBindingBase.BindingType.FloatToTMPInput)
                {
                    ((DataBindingFloatToTMPInput) databinding).set(value);
                }
            }
        }
    }

    /// <summary>
    /// Routes to the three bool bindings: input background colour, button interactable and object
    /// active.
    /// </summary>
    public void UpdateValue(string key, bool value)
    {
        if (databindings == null)
            return;

        foreach (DataBindingBase databinding in databindings)
        {
            if (key.Equals(databinding.name))
            {
                if (databinding.getType() == DataBindingBase.BindingType.BoolToTMPInputColor)
                {
                    ((DataBindingBoolToTMPInputBackgroundColor) databinding).set(value);
                }
                else if (databinding.getType() == DataBindingBase.BindingType.BoolToButtonInteractable)
                {
                    ((DataBindingBoolToButtonInteractable) databinding).set(value);
                }
                else if (databinding.getType() == DataBindingBase.BindingType.BoolToGameObjectActive)
                {
                    ((DataBindingBoolToGameObjectActive) databinding).set(value);
                }
            }
        }
    }

    public void UpdateValue(string key, Sprite value)
    {
        if (databindings == null)
            return;

        foreach (DataBindingBase databinding in databindings)
        {
            if (key.Equals(databinding.name))
            {
                if (databinding.getType() == DataBindingBase.BindingType.SpriteToImage)
                {
                    ((DataBindingSpriteToImage) databinding).set(value);
                }
            }
        }
    }

    /// <summary>
    /// The list is handed to the binding as is, and the binding casts each element to Sprite.
    /// </summary>
    public void UpdateValue(string key, List<object> value)
    {
        if (databindings == null)
            return;

        foreach (DataBindingBase databinding in databindings)
        {
            if (key.Equals(databinding.name))
            {
                if (databinding.getType() == DataBindingBase.BindingType.SpriteListToListViewIconsSource)
                {
                    ((DataBindingSpriteListToListViewIconsSource) databinding).set(value);
                }
            }
        }
    }
}
