using System;
using UnityEngine;

namespace _Project.SessionMaker {
    /// <summary>
    /// The folders the session maker's file dialogs last opened in, kept in the player prefs; each
    /// starts at the desktop.
    /// </summary>
    public static class PreferencesModel {
        private const string SessionPathKey = "lastSessionPath";
        private const string AudiofilePathKey = "lastAudiofilePath";
        private const string ImagesPathKey = "lastSubliminalImagesPath";

        private static string Desktop => Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        public static string SessionPath {
            get => PlayerPrefs.GetString(SessionPathKey, Desktop);
            set => PlayerPrefs.SetString(SessionPathKey, value);
        }

        public static string AudiofilePath {
            get => PlayerPrefs.GetString(AudiofilePathKey, Desktop);
            set => PlayerPrefs.SetString(AudiofilePathKey, value);
        }

        public static string ImagesPath {
            get => PlayerPrefs.GetString(ImagesPathKey, Desktop);
            set => PlayerPrefs.SetString(ImagesPathKey, value);
        }
    }
}
