/*
 * Edits one subliminal settings object: stay time and scaling ranges, fade times, maximum opacity
 * and interval. ValidateInputs only colours the fields red or white and returns nothing, so
 * callers cannot read the result from it. GetSettings parses the text into a new settings object.
 * SetSettings writes a settings object back as text, using defaults when given null.
 */
using static Session;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace OldSessionmaker
{
    public class SubliminalSettingsManager : MonoBehaviour
    {
        [SerializeField] private TMP_InputField StayTimeMinInput;
        [SerializeField] private TMP_InputField StayTimeMaxInput;

        [SerializeField] private TMP_InputField ScalingMinInput;
        [SerializeField] private TMP_InputField ScalingMaxInput;

        [SerializeField] private TMP_InputField FadeInInput;
        [SerializeField] private TMP_InputField FadeOutInput;
        [SerializeField] private TMP_InputField MaxOpacityInput;
        [SerializeField] private TMP_InputField IntervalInput;

        private bool isLooping;

        /// <summary>
        /// Each min/max pair is checked against each other in both directions, so one bad value can
        /// turn both fields red. Example: min 2, max 1 marks both red, while min 2 and max 2
        /// passes.
        /// </summary>
        public void ValidateInputs()
        {
            MarkInput(StayTimeMinInput, IsPositiveFloatAndLowerThanInclusive(StayTimeMinInput.text, StayTimeMaxInput.text));
            MarkInput(StayTimeMaxInput, IsPositiveFloatAndLargerThanInclusive(StayTimeMaxInput.text, StayTimeMinInput.text));
            MarkInput(ScalingMinInput, IsPositiveFloatAndLowerThanInclusive(ScalingMinInput.text, ScalingMaxInput.text));
            MarkInput(ScalingMaxInput, IsPositiveFloatAndLargerThanInclusive(ScalingMaxInput.text, ScalingMinInput.text));
            MarkInput(FadeInInput, IsPositiveFloat(FadeInInput.text));
            MarkInput(FadeOutInput, IsPositiveFloat(FadeOutInput.text));
            MarkInput(MaxOpacityInput, IsPositiveFloat(MaxOpacityInput.text));
            MarkInput(IntervalInput, IsPositiveFloat(IntervalInput.text));
        }

        /// <summary>
        /// Same colouring rule as the mind-sync form: a non-interactable field is always white.
        /// </summary>
        private void MarkInput(TMP_InputField input, bool isValid)
        {
            if (isValid || !input.interactable)
            {
                input.GetComponent<Image>().color = Color.white;
            }
            else
            {
                input.GetComponent<Image>().color = Color.red;
            }
        }

        private bool IsPositiveFloat(string text)
        {
            float value;
            return float.TryParse(text, out value) && value > 0;
        }

        /// <summary>
        /// The value must be a positive number. The upper-bound check applies only when the other
        /// field parses, so min 3 with an empty max passes here, although the empty max itself is
        /// marked red.
        /// </summary>
        private bool IsPositiveFloatAndLowerThanInclusive(string text, string comparisonText)
        {
            float value;
            bool parsable = float.TryParse(text, out value);
            float comparisonValue;
            bool parsableComparison = float.TryParse(comparisonText, out comparisonValue);
            return parsable && value > 0 && (!parsableComparison || (parsableComparison && value <= comparisonValue));
        }

        private bool IsPositiveFloatAndLargerThanInclusive(string text, string comparisonText)
        {
            float value;
            bool parsable = float.TryParse(text, out value);
            float comparisonValue;
            bool parsableComparison = float.TryParse(comparisonText, out comparisonValue);
            return parsable && value > 0 && (!parsableComparison || (parsableComparison && value >= comparisonValue));
        }

        /// <summary>
        /// Any field that fails to parse leaves 0 in its setting, because TryParse writes 0 on
        /// failure.
        /// </summary>
        public SubliminalSettings GetSettings()
        {
            SubliminalSettings settings = new SubliminalSettings();
            float.TryParse(StayTimeMinInput.text, out settings.StayMin);
            float.TryParse(StayTimeMaxInput.text, out settings.StayMax);
            float.TryParse(ScalingMinInput.text, out settings.ScaleMin);
            float.TryParse(ScalingMaxInput.text, out settings.ScaleMax);
            float.TryParse(FadeInInput.text, out settings.FadeInTime);
            float.TryParse(FadeOutInput.text, out settings.FadeOutTime);
            float.TryParse(MaxOpacityInput.text, out settings.MaxOpacity);
            float.TryParse(IntervalInput.text, out settings.Interval);
            return settings;
        }
        /// <summary>
        /// Null is replaced with a default-constructed object, so the fields show its defaults.
        /// With "##.###", a zero value prints as an empty field and others are rounded to three
        /// decimals.
        /// </summary>
        public void SetSettings(SubliminalSettings newSettings)
        {
            if(newSettings == null)
            {
                newSettings = new SubliminalSettings();
            }
            StayTimeMinInput.text = newSettings.StayMin.ToString("##.###");
            StayTimeMaxInput.text = newSettings.StayMax.ToString("##.###");
            ScalingMinInput.text = newSettings.ScaleMin.ToString("##.###");
            ScalingMaxInput.text = newSettings.ScaleMax.ToString("##.###");
            FadeInInput.text = newSettings.FadeInTime.ToString("##.###");
            FadeOutInput.text = newSettings.FadeOutTime.ToString("##.###");
            MaxOpacityInput.text = newSettings.MaxOpacity.ToString("##.###");
            IntervalInput.text = newSettings.Interval.ToString("##.###");
        }
    }    
}
