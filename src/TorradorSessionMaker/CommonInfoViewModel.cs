/*
 * Carries a session's title, description and looping flag between the common-info view and
 * CurrentSessionModel. Property setters push model values out to the view. The Set methods take
 * view input into the model and update only the backing fields, so user edits are not echoed back
 * to the view. Only SessionLoadedEvent refreshes the view, so edits made through the model
 * elsewhere appear only after the next load.
 */
using Sessionmaker;
using UnityEngine;
using UnityEngine.UI;

namespace TorradorSessionMaker {
    public class CommonInfoViewModel {
        private bool _shouldLoop;
        private string _name;
        private string _description;

        private ICommonInfoView commonInfoView;

        public string Description {
            get {
                return _description;
            }

            set {
                _description = value;
                if (commonInfoView != null) { 
                    commonInfoView.SetDescription(value);
                }
            }
        }

        public string Name {
            get {
                return _name;
            }

            set {
                _name = value;
                if (commonInfoView != null) {
                    commonInfoView.SetName(value);
                }
            }
        }

        public bool ShouldLoop {
            get {
                return _shouldLoop;
            }
            set {
                _shouldLoop = value;
                if (commonInfoView != null) {
                    commonInfoView.SetIsLooping(value);
                }
            }
        }

        /// <summary>
        /// A current session must exist, since the model's getters read it without a null check.
        /// </summary>
        public void Init(ICommonInfoView commonInfoView) {
            EventBus.Instance.Register(this);
            this.commonInfoView = commonInfoView;
            ShouldLoop = CurrentSessionModel.IsLooping;
            Name = CurrentSessionModel.Title;
            Description = CurrentSessionModel.Description;
        }

        /// <summary>
        /// The model's Title setter posts SessionUpdatedEvent and marks the session unsaved; the
        /// same holds for the two methods below.
        /// </summary>
        public void SetName(string inputNameText)
        {
            _name = inputNameText;
            CurrentSessionModel.Title = _name;
        }

        public void SetDescription(string inputDescriptionText)
        {
            _description = inputDescriptionText;
            CurrentSessionModel.Description = _description;
        }

        public void SetIsLooping(bool toggleLoopingIsOn)
        {
            _shouldLoop = toggleLoopingIsOn;
            CurrentSessionModel.IsLooping = _shouldLoop;
        }

        public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
            ShouldLoop = CurrentSessionModel.IsLooping;
            Name = CurrentSessionModel.Title;
            Description = CurrentSessionModel.Description;
        }
    }
}
