/*
 * Unity component for the main window. Start creates its MainViewModel and passes itself in as the
 * IMainView, and the button handlers forward to that view model. The model calls back through the
 * interface methods for the title, the summary, the file dialogs and the transfer status. Both
 * file dialogs open in the directory kept in the preferences and store the chosen file's directory
 * back before the view model loads or saves.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace TorradorSessionMaker {
    public class MainViewFlat : MonoBehaviour, IMainView {
        [SerializeField] Text titleText;
        [SerializeField] GameObject SummaryRoot;
        [SerializeField] GameObject featuresRoot;
        [SerializeField] FeaturesTabManager featuresTabManager;
        [SerializeField] Text transmissionStatusText;
        [SerializeField] OldSessionmaker.TORRADORServer torradorServer;
        private MainViewModel mainViewModel;

        private void Start() {
            // Both panels stay hidden until the view model sets ShowSummary, which it does on a
            // SessionLoadedEvent.
            SummaryRoot.SetActive(false);
            featuresRoot.SetActive(false);
            mainViewModel = new MainViewModel();
            mainViewModel.Init(this);
        }

        public void OnButtonNewSession() {
            mainViewModel.OnButtonNewSession();
        }

        public void OnButtonLoadSession() {
            mainViewModel.OnButtonLoadSession();
        }

        public void OnButtonSaveSession() {
            mainViewModel.OnButtonSaveSession();
        }

        public void OnButtonSaveAs() {
            mainViewModel.OnButtonSaveAs();
        }

        /// <summary>
        /// Offers the session to a player on the local network through the transfer server.
        /// </summary>
        public void OnButtonTransfer() {
            // The session is first written as a copy to a fixed file under persistentDataPath;
            // then the server starts looking for a client, with this view passed along.
            mainViewModel.OnButtonTransfer(Application.persistentDataPath + "/TransmittableSession.torrador");
            torradorServer.SearchForClient(this);
        }

        // Main view interface functions
        public void UpdateTitle(string title) {
            titleText.text = title;
        }

        /// <summary>
        /// featuresRoot is shown whatever the value, and the features tabs return to GENERAL each
        /// time.
        /// </summary>
        public void ShowSummary(bool value) {
            SummaryRoot.SetActive(value);
            featuresRoot.SetActive(true);
            featuresTabManager.SetTab(FeaturesTabManager.FeatureTab.GENERAL);
        }

        public void UpdateTransmissionStatus(string status) {
            transmissionStatusText.text = status;
        }

        public void SetTransmissionDone() {
            // Shuts the transfer server down once the transfer has finished.
            torradorServer.ShutDown();
        }

        /// <summary>
        /// Opens in the last-used directory and lists only .torrador files.
        /// </summary>
        public void LoadSessionSelection() {
            string lastPath = _Project.SessionMaker.PreferencesModel.SessionPath;
            NativeFileDialog.OpenFilePanel(
                    "Load Session",
                    lastPath,
                    new string[] { "torrador" },
                    (canceled, filePath) => {
                        // Cancel only logs; the stored directory and the session are left
                        // unchanged.
                        if (canceled) {
                            Debug.Log("[Open File] Canceled");
                        } else {
                            Debug.Log("[Open File] Selected file: " + filePath);
                            // Save this one for next
                            _Project.SessionMaker.PreferencesModel.SessionPath = Path.GetDirectoryName(filePath);
                            mainViewModel.LoadSessionAtPath(filePath);
                        }
                    }
                );
        }

        public void SaveSessionSelection() {
            string lastPath = _Project.SessionMaker.PreferencesModel.SessionPath;
            NativeFileDialog.SaveFilePanel(
                    "Save file Title",
                    "Type here your message...",
                    lastPath,
                    "New Session",
                    new string[] { "torrador" },
                    (canceled, filePath) => {
                        // For a chosen path the session is saved there, and that path becomes the
                        // one a plain Save writes to.
                        if (canceled) {
                            Debug.Log("[Save File] Canceled");
                        } else {
                            _Project.SessionMaker.PreferencesModel.SessionPath = Path.GetDirectoryName(filePath);
                            mainViewModel.SaveSessionAtPath(filePath);
                        }
                    }
                );
        }
    }
}
