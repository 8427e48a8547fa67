/*
 * Holds the enabled state of the ribbon's six buttons and pushes each change to the view. Before
 * any session exists, Save, Save As and Finalize are off. A SessionLoadedEvent turns on Save As
 * and Finalize, and from then on Save follows HasUnsavedChanges through
 * SessionUpdatedSaveStatusEvent.
 */
using Sessionmaker;
using UnityEngine;

namespace TorradorSessionMaker {
    public class RibbonMenuViewModel {
        private IRibbonMenuView ribbonMenuView;

        private bool _newSessionEnabled;
        private bool _loadSessionEnabled;
        private bool _saveSessionEnabled;
        private bool _saveAsEnabled;
        private bool _transferWirelessEnabled;
        private bool _finalizeSessionEnabled;

        private bool NewSessionEnabled {
            get {
                return _newSessionEnabled;
            }
            set {
                _newSessionEnabled = value;
                if (ribbonMenuView != null) {
                    ribbonMenuView.SetNewSessionEnabled(value);
                }
            }
        }

        public bool LoadSessionEnabled {
            get {
                return _loadSessionEnabled;
            }
            set {
                _loadSessionEnabled = value;
                if (ribbonMenuView != null) {
                    ribbonMenuView.SetLoadSessionEnabled(value);
                }
            }
        }

        private bool SaveSessionEnabled {
            get {
                return _saveSessionEnabled;
            }
            set {
                _saveSessionEnabled = value;
                if (ribbonMenuView != null) {
                    ribbonMenuView.SetSaveSessionEnabled(value);
                }
            }
        }

        private bool SaveAsEnabled {
            get {
                return _saveAsEnabled;
            }
            set {
                _saveAsEnabled = value;
                if (ribbonMenuView != null) {
                    ribbonMenuView.SetSaveAsEnabled(value);
                }
            }
        }

        private bool TransferWirelessEnabled {
            get {
                return _transferWirelessEnabled;
            }
            set {
                _transferWirelessEnabled = value;
                if (ribbonMenuView != null) {
                    ribbonMenuView.SetTransferWirelessEnabled(value);
                }
            }
        }

        private bool FinalizeSessionEnabled {
            get {
                return _finalizeSessionEnabled;
            }
            set {
                _finalizeSessionEnabled = value;
                if (ribbonMenuView != null) {
                    ribbonMenuView.SetFinalizeSessionEnabled(value);
                }
            }
        }

        public void Init(IRibbonMenuView ribbonMenuView) {
            // The view is stored before the properties are set, so each initial value reaches it.
            this.ribbonMenuView = ribbonMenuView;
            NewSessionEnabled = true;
            LoadSessionEnabled = true;
            SaveSessionEnabled = false;
            SaveAsEnabled = false;
            TransferWirelessEnabled = true;
            FinalizeSessionEnabled = false;
            EventBus.Instance.Register(this);
        }

        public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
            NewSessionEnabled = true;
            LoadSessionEnabled = true;
            // Save is switched off on every load. For a file load, LoadSessionFile then sets
            // HasUnsavedChanges to false, and the status event keeps Save off. After Reinitialize
            // it stays off until the first edit posts the status event with true.
            SaveSessionEnabled = false;
            SaveAsEnabled = true;
            TransferWirelessEnabled = true;
            FinalizeSessionEnabled = true;
        }

        public void OnEvent(CurrentSessionModel.SessionUpdatedSaveStatusEvent e) {
            // An edit sets the flag to true and enables Save; SaveSessionFile, SaveSessionFileAs
            // or LoadSessionFile sets it to false and disables Save again.
            SaveSessionEnabled = CurrentSessionModel.HasUnsavedChanges;
        }
    }
}
