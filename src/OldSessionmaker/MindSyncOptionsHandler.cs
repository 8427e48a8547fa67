/*
 * Provides a form for editing the mind-sync settings, which covers binaural beats, slow strobe,
 * isochronic tones, and the frequency, time, oscillation and length fields. Writing settings fills
 * the controls, then UpdateUiElementsBasedOnToggles enables or disables fields from the toggles
 * and looping flag, then ValidateInputs runs. When every interactable field passes validation,
 * ValidateInputs rebuilds a settings object from the current field text through the
 * mindSyncSettings getter and pushes it into the view model. Reading mindSyncSettings never
 * returns a cached copy, because the getter rebuilds currentMindSyncSettings from the controls on
 * every access.
 */
using static Session;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace OldSessionmaker
{
    public class MindSyncOptionsHandler : MonoBehaviour
    {
        [SerializeField] private Toggle BinauralBeatsToggle;
        [SerializeField] private Toggle SlowStrobeToggle;
        [SerializeField] private Toggle UseIsochronicsToggle;
        [SerializeField] private TMP_InputField BaseToneInput;
        [SerializeField] private TMP_InputField WakeFrequencyInput;
        [SerializeField] private TMP_InputField TranceFrequencyInput;
        [SerializeField] private TMP_InputField BringDownTimeInput;
        [SerializeField] private TMP_InputField WakeUpTimeInput;
        [SerializeField] private Toggle OscillateToggle;
        [SerializeField] private TMP_InputField OscillateRangeInput;
        [SerializeField] private TMP_InputField OscillateTimeInput;
        [SerializeField] private TMP_InputField CustomLengthInput;

        /// <summary>
        /// Registered with this handler on enable, and it receives the rebuilt settings each time
        /// validation fully passes.
        /// </summary>
        [SerializeField] private MindSyncOptionsViewModel viewModel;

        /// <summary>
        /// When true, the wake-up time field is disabled, so its value cannot block validation.
        /// </summary>
        private bool isLooping;

        private MindSyncSettings currentMindSyncSettings;
        public MindSyncSettings mindSyncSettings
        {
            get
            {
                GetMindSyncSettings();
                return currentMindSyncSettings;
            }
            set { SetMindSyncSettings(value); }
        }

        private void OnEnable()
        {
            viewModel.RegisterHandler(this);
        }

        /// <summary>
        /// Every field is checked, with no short-circuit, so each one gets its colour even after an
        /// earlier field fails. The settings are pushed only when all of them pass. A disabled
        /// field counts as passing whatever its text is.
        /// </summary>
        public void ValidateInputs()
        {
            bool isValid = true;
            isValid &= MarkInput(BaseToneInput, IsPositiveFloat(BaseToneInput.text));
            isValid &= MarkInput(WakeFrequencyInput, IsPositiveFloat(WakeFrequencyInput.text));
            isValid &= MarkInput(TranceFrequencyInput, IsPositiveFloat(TranceFrequencyInput.text));
            isValid &= MarkInput(BringDownTimeInput, IsPositiveInt(BringDownTimeInput.text));
            isValid &= MarkInput(WakeUpTimeInput, IsPositiveInt(WakeUpTimeInput.text));
            isValid &= MarkInput(OscillateTimeInput, IsPositiveFloat(OscillateTimeInput.text));
            isValid &= MarkInput(OscillateRangeInput, IsOscillateRangeValid(OscillateRangeInput.text));
            isValid &= MarkInput(CustomLengthInput, IsEmptyOrPositiveFloat(CustomLengthInput.text));
            if (isValid && viewModel != null)
            {
                // Calls the getter, which parses the fields again right now, so the view model
                // gets values matching the text that was just validated.
                viewModel.mindSyncSettings = mindSyncSettings;
            }
            
        }

        /// <summary>
        /// Colours the field's background Image red or white and returns the verdict. A
        /// non-interactable field is always white and counts as valid, so hidden or disabled
        /// options never block the push.
        /// </summary>
        bool MarkInput(TMP_InputField input, bool isValid)
        {
            if (isValid || !input.interactable)
            {
                input.GetComponent<Image>().color = Color.white;
                return true;
            }
            else
            {
                input.GetComponent<Image>().color = Color.red;
                return false;
            }
        }

        bool IsPositiveInt(string text)
        {
            int value;
            return (int.TryParse(text, out value) && value > 0);
        }

        bool IsPositiveFloat(string text)
        {
            float value;
            return (float.TryParse(text, out value) && value > 0);
        }

        /// <summary>
        /// Requires 0 &lt; range &lt; trance/2, with the bound strict. Example: trance 10 accepts
        /// 4.9 and rejects 5. If the trance field is not a positive number, the range is always
        /// rejected.
        /// </summary>
        bool IsOscillateRangeValid(string text)
        {
            float range;
            bool hasRange = float.TryParse(text, out range);
            // The gate checks the trance frequency that the bound uses.
            bool hasFrequency = IsPositiveFloat(TranceFrequencyInput.text);
            if (hasRange && hasFrequency)
            {
                float trance;
                float.TryParse(TranceFrequencyInput.text, out trance);
                return range > 0 && range < (trance / 2);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Accepts an empty field or any number ≥ 0, so zero passes here, unlike the other numeric
        /// checks.
        /// </summary>
        bool IsEmptyOrPositiveFloat(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            float value;
            return (float.TryParse(text, out value) && value >= 0);
        }

        /// <summary>
        /// Builds a fresh object on each call and stores it in currentMindSyncSettings. A field
        /// that fails to parse leaves 0 in its target, because TryParse writes 0 on failure.
        /// </summary>
        public Session.MindSyncSettings GetMindSyncSettings()
        {
            currentMindSyncSettings = new Session.MindSyncSettings();
            currentMindSyncSettings.UseBinauralBeats = BinauralBeatsToggle.isOn;
            currentMindSyncSettings.UseSlowStrobe = SlowStrobeToggle.isOn;
            currentMindSyncSettings.UseIsochronicTones = UseIsochronicsToggle.isOn;
            float.TryParse(BaseToneInput.text, out currentMindSyncSettings.BinauralBaseFrequency);
            float.TryParse(TranceFrequencyInput.text, out currentMindSyncSettings.TranceFrequency);
            float.TryParse(WakeFrequencyInput.text, out currentMindSyncSettings.WakeFrequency);
            int.TryParse(BringDownTimeInput.text, out currentMindSyncSettings.BringDownTime);
            int.TryParse(WakeUpTimeInput.text, out currentMindSyncSettings.WakeUpTime);
            currentMindSyncSettings.ShouldOscillateInTrance = OscillateToggle.isOn;
            float.TryParse(OscillateRangeInput.text, out currentMindSyncSettings.OscillationFrequencyRange);
            float.TryParse(OscillateTimeInput.text, out currentMindSyncSettings.OscillationTime);
            float.TryParse(CustomLengthInput.text, out currentMindSyncSettings.CustomLength);
            return currentMindSyncSettings;
        }
        /// <summary>
        /// With null, all toggles are turned off and all text is cleared. The later interactable
        /// pass then disables every field except CustomLengthInput, and that one accepts empty
        /// text, so validation passes and pushes an all-zero settings object.
        /// </summary>
        public void SetMindSyncSettings(Session.MindSyncSettings newSettings)
        {
            currentMindSyncSettings = newSettings;
            if (newSettings == null)
            {
                BinauralBeatsToggle.isOn = false;
                SlowStrobeToggle.isOn = false;
                UseIsochronicsToggle.isOn = false;
                BaseToneInput.text = "";
                WakeFrequencyInput.text = "";
                TranceFrequencyInput.text = "";
                BringDownTimeInput.text = "";
                WakeUpTimeInput.text = "";
                OscillateToggle.isOn = false;
                OscillateRangeInput.text = "";
                OscillateTimeInput.text = "";
                CustomLengthInput.text = "";
            }
            else
            {
                BinauralBeatsToggle.isOn = newSettings.UseBinauralBeats;
                SlowStrobeToggle.isOn = newSettings.UseSlowStrobe;
                UseIsochronicsToggle.isOn = newSettings.UseIsochronicTones;
                // With the "##.###" format, values are rounded to three decimals and 0 prints as
                // an empty string. An empty field fails the positive checks, so it turns red when
                // it is enabled.
                BaseToneInput.text = newSettings.BinauralBaseFrequency.ToString("##.###");
                WakeFrequencyInput.text = newSettings.WakeFrequency.ToString("##.###");
                TranceFrequencyInput.text = newSettings.TranceFrequency.ToString("##.###");
                BringDownTimeInput.text = newSettings.BringDownTime.ToString();
                WakeUpTimeInput.text = newSettings.WakeUpTime.ToString();
                OscillateToggle.isOn = newSettings.ShouldOscillateInTrance;
                OscillateRangeInput.text = newSettings.OscillationFrequencyRange.ToString("##.###");
                OscillateTimeInput.text = newSettings.OscillationTime.ToString("##.###");
                CustomLengthInput.text = newSettings.CustomLength.ToString("##.###");
            }

            UpdateUiElementsBasedOnToggles();
        }

        /// <summary>
        /// Re-runs the enable/validate pass at once, so the wake-up field lock takes effect
        /// immediately.
        /// </summary>
        public void SetOptionsForLoopingSession(bool isLooping)
        {
            this.isLooping = isLooping;
            UpdateUiElementsBasedOnToggles();
        }

        /// <summary>
        /// The base tone is needed only for binaural beats or isochronic tones, not for strobe
        /// alone. The oscillation fields also need the oscillate toggle on. The validation that
        /// ends this method depends on these interactable flags, so they must be set first.
        /// </summary>
        public void UpdateUiElementsBasedOnToggles()
        {
            bool isActive = BinauralBeatsToggle.isOn || SlowStrobeToggle.isOn || UseIsochronicsToggle.isOn;

            BaseToneInput.interactable = BinauralBeatsToggle.isOn || UseIsochronicsToggle.isOn;
            WakeFrequencyInput.interactable = isActive;
            TranceFrequencyInput.interactable = isActive;
            BringDownTimeInput.interactable = isActive;
            WakeUpTimeInput.interactable = isActive && !isLooping; 
            OscillateToggle.interactable = isActive;
            OscillateRangeInput.interactable = isActive && OscillateToggle.isOn;
            OscillateTimeInput.interactable = isActive && OscillateToggle.isOn;

            ValidateInputs();
        }
    }
}
