/*
 * Connects three UI controls with CommonInfoViewModel for the session's name, description and
 * looping flag. Start creates the view model and passes itself in, then adds listeners so user
 * edits go to the view model's setters. Values coming the other way arrive through SetName,
 * SetDescription and SetIsLooping.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorradorSessionMaker
{
    public class CommonInfoViewFlat : MonoBehaviour, ICommonInfoView
    {
        [SerializeField] private InputField InputName;
        [SerializeField] private InputField InputDescription;
        [SerializeField] private Toggle ToggleLooping;

        private CommonInfoViewModel commonInfoViewModel;

        private void Start()
        {
            commonInfoViewModel = new CommonInfoViewModel();
            commonInfoViewModel.Init(this);

            // Later values from the view model are set without notifying, so they do not echo back
            // to it either.
            InputName.onValueChanged.AddListener(a => { OnNameInputChange(); });

            InputDescription.onValueChanged.AddListener(a => { OnDescriptionInputChange(); });

            ToggleLooping.onValueChanged.AddListener(a => { OnLoopToggleChange(); });
        }

        public void SetDescription(string value)
        {
            InputDescription.SetTextWithoutNotify(value);
        }

        public void SetName(string value)
        {
            InputName.SetTextWithoutNotify(value);
        }

        public void SetIsLooping(bool value)
        {
            ToggleLooping.SetIsOnWithoutNotify(value);
        }

        /// <summary>
        /// Reads the control's current state instead of the listener argument, and both hold the
        /// same value when the event fires.
        /// </summary>
        private void OnLoopToggleChange()
        {
            commonInfoViewModel.SetIsLooping(ToggleLooping.isOn);
        }

        private void OnDescriptionInputChange()
        {
            commonInfoViewModel.SetDescription(InputDescription.text);
        }

        private void OnNameInputChange()
        {
            commonInfoViewModel.SetName(InputName.text);
        }
    }
}
