/*
 * Carries the main window's commands to CurrentSessionModel and decides which of them need a file
 * dialog from the view. Title and ShowSummary push their values to the view once one is set. Every
 * SessionLoadedEvent, whether from a new or a loaded session, shows the summary.
 */
using Sessionmaker;
using UnityEngine;

namespace TorradorSessionMaker {
    public class MainViewModel {
        private IMainView mainView;

        private string _title;
        private bool _showSummary;

        private string Title {
            get {
                return _title;
            }
            set {
                _title = value;
                if (mainView != null) {
                    mainView.UpdateTitle(Title);
                }
            }
        }

        public bool ShowSummary {
            get {
                return _showSummary;
            }
            set {
                _showSummary = value;
                if (mainView != null) {
                    mainView.ShowSummary(value);
                }
            }
        }

        public void Init(IMainView mainViewFlat) {
            EventBus.Instance.Register(this);
            mainView = mainViewFlat;
            // Shown as the product name followed by the version in parentheses, with a "v" prefix.
            Title = Application.productName + " (v" + Application.version + ")";
        }

        public void OnButtonNewSession() {
            var dirty = CurrentSessionModel.HasUnsavedChanges;
            // Replaces the session immediately, so changes not yet saved are discarded.
            CurrentSessionModel.Reinitialize();
        }

        public void OnButtonLoadSession() {
            var dirty = CurrentSessionModel.HasUnsavedChanges;
            // Only opens the dialog; the session is loaded later in MainViewFlat's dialog callback
            // through LoadSessionAtPath.
            mainView.LoadSessionSelection();
        }

        public void OnButtonSaveSession() {
            // Writes to the path of the last loaded or saved-as session; without one it asks, as
            // Save As does.
            if (CurrentSessionModel.HasSessionPath) {
                CurrentSessionModel.SaveSessionFile();
            } else {
                mainView.SaveSessionSelection();
            }
        }

        public void OnButtonSaveAs() {
            mainView.SaveSessionSelection();
        }

        /// <summary>
        /// Writes a copy for the transfer; the session keeps its own path and unsaved state.
        /// </summary>
        public void OnButtonTransfer(string transferFilePath) {
            CurrentSessionModel.SaveSessionCopy(transferFilePath);
        }

        public void LoadSessionAtPath(string filePath) {
            CurrentSessionModel.LoadSessionFile(filePath);
        }

        public void SaveSessionAtPath(string filePath) {
            // Save As also makes filePath the session's path, so later plain saves go there.
            CurrentSessionModel.SaveSessionFileAs(filePath);

        }

        public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
            ShowSummary = true;
        }
    }
}
