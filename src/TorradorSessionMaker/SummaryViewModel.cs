using System;

namespace TorradorSessionMaker {
    /// <summary>
    /// Pushes the session's title, description, looping and length to the summary view whenever the
    /// session is loaded or updated. The length is the longest of audio, text script and the mind sync
    /// custom length.
    /// </summary>
    public class SummaryViewModel {
        private ISummaryView summaryView;

        public void Init(ISummaryView summaryView) {
            this.summaryView = summaryView;
            EventBus.Instance.Register(this);
        }

        public void Shutdown() {
            EventBus.Instance.Unregister(this);
            summaryView = null;
        }

        public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
            UpdateView();
        }

        public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e) {
            UpdateView();
        }

        private void UpdateView() {
            summaryView.SetTitle(CurrentSessionModel.Title);
            summaryView.SetDescription(CurrentSessionModel.Description);
            summaryView.SetLooping(CurrentSessionModel.IsLooping);
            float customLength = CurrentSessionModel.MindSyncSettings != null ? CurrentSessionModel.MindSyncSettings.CustomLength : 0f;
            float length = Math.Max(CurrentSessionModel.AudioFileLength, Math.Max(SessionUtils.MeasureTextScript(CurrentSessionModel.TextScript), customLength));
            summaryView.SetLength(SessionUtils.getLengthFormatted(length));
        }
    }
}
