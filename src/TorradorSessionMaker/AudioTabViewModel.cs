/*
 * Keeps the audio tab's view in step with the current session's audio file name and length.
 * Writing Filename or AudioLength stores the value and, once a view is set, pushes a display
 * string to it. Init and both event handlers fill these properties from CurrentSessionModel.
 * Loading and clearing are handed to the model, whose update events bring the new values back.
 */
using Sessionmaker;
using UnityEngine;

namespace TorradorSessionMaker {
    /// <summary>
    /// Mirrors the current session's audio file name and length into the audio tab, refreshing on
    /// every SessionLoadedEvent and SessionUpdatedEvent.
    /// </summary>
    public class AudioTabViewModel {
        public const string NO_AUDIOFILE_STRING = "- None -";

        IAudioTabView audioTabView;

        private string _filename;
        public string Filename {
            get {
                return _filename;
            }
            set {
                _filename = value;
                if (audioTabView != null) {
                    // An empty name, which the model returns when there is no audio file, shows as
                    // NO_AUDIOFILE_STRING.
                    audioTabView.SetFilename(string.IsNullOrEmpty(value) ? NO_AUDIOFILE_STRING : value);
                }
            }
        }

        private float _audioLength;
        public float AudioLength {
            get {
                return _audioLength;
            }
            set {
                _audioLength = value;
                if (audioTabView != null) {
                    audioTabView.SetAudioLength(FormatAudioLength(_audioLength));
                }
            }
        }

        /// <summary>
        /// Values at or below -1 show " - "; any other value, including 0, goes to
        /// SessionUtils.getLengthFormatted.
        /// </summary>
        private string FormatAudioLength(float audioLength) {
            if(audioLength <= -1) {
                return " - ";
            }
            return SessionUtils.getLengthFormatted(audioLength);
        }

        public void Init(IAudioTabView audioTabView) {
            // The view is assigned first so the setters below reach it with the session's audio file,
            // if a session already has one.
            this.audioTabView = audioTabView;
            Filename = CurrentSessionModel.AudioFileName;
            AudioLength = CurrentSessionModel.AudioFileLength;
            EventBus.Instance.Register(this);
        }

        public void OnEvent(CurrentSessionModel.SessionLoadedEvent unused)
        {
            // The null cast selects the SessionUpdatedEvent overload, so a loaded session is
            // refreshed the same way as an update.
            OnEvent((CurrentSessionModel.SessionUpdatedEvent) null);
        }

        public void OnEvent(CurrentSessionModel.SessionUpdatedEvent unused)
        {
            Filename = CurrentSessionModel.AudioFileName;
            // Reading the model's AudioFileLength may load the audio file to measure it when the
            // stored length is 0 or less.
            AudioLength = CurrentSessionModel.AudioFileLength;
        }

        public void LoadAudiofileAtPath(string filePath) {
            CurrentSessionModel.LoadAudioAtPath(filePath);
        }

        public void clearAudioFile() {
            CurrentSessionModel.ClearAudio();
        }
    }
}
