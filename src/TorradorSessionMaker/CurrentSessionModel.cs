/*
 * Holds the one session being edited in static fields, together with its file path, icon sprite,
 * subliminal picture sprites and unsaved flag. Each property setter writes into the session and
 * calls OnSessionUpdated, which posts SessionUpdatedEvent and then sets HasUnsavedChanges; that
 * setter in turn posts SessionUpdatedSaveStatusEvent. Reinitialize and LoadSessionFile replace the
 * session and post SessionLoadedEvent. The save methods encode the icon into the session before
 * SessionFileHandler writes it. Audio is loaded in steps handed to Dispatcher.InvokeAsync: the
 * clip is measured, its length stored, and then SessionFileHandler copies the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sessionmaker;
using UnityEngine;
using UnityToolbag;

namespace TorradorSessionMaker {
    public class CurrentSessionModel {
        /// <summary>
        /// The events carry no data; listeners read the new state from the static properties.
        /// </summary>
        public class SessionLoadedEvent { }
        public class SessionUpdatedEvent { }
        public class SessionUpdatedSaveStatusEvent { }
        
        /// <summary>
        /// Null until Reinitialize or LoadSessionFile runs; most getters and setters dereference it
        /// unchecked, so they throw before then.
        /// </summary>
        static Session_1_1 _currentSession;
        private static bool _hasUnsavedChanges;
        private static string _currentSessionPath;
        private static Sprite _sessionIcon;
        private static List<Sprite> _sessionSubliminalPictures;
        private static Texture2D _texture;

        /// <summary>
        /// Set by LoadSessionFile and SaveSessionFileAs and cleared by Reinitialize;
        /// SaveSessionCopy leaves it unchanged.
        /// </summary>
        public static bool HasSessionPath => _currentSessionPath != null;

        public static bool IsLooping {
            get {
                return _currentSession.IsLooping;
            }
            set {
                _currentSession.IsLooping = value;
                OnSessionUpdated();
            }
        }

        public static string Description {
            get {
                return _currentSession.Description;
            }
            set {
                _currentSession.Description = value;
                OnSessionUpdated();
            }
        }

        public static string Title {
            get {
                return _currentSession.Name;
            }
            set {
                _currentSession.Name = value;
                OnSessionUpdated();
            }
        }

        public static string HypnoticEffect {
            get {
                return _currentSession.HypnoticEffect;
            }
            set {
                _currentSession.HypnoticEffect = value;
                OnSessionUpdated();
            }
        }
        public static string TextScript {
            get {
                return _currentSession.textScript;
            }
            set {
                _currentSession.textScript = value;
                OnSessionUpdated();
            }
        }

        public static Session.MindSyncSettings MindSyncSettings {
            get {
                return _currentSession.mindSyncSettings;
            }
            set {
                // Unlike the plain properties above, these four setters return silently and post
                // nothing when no session exists, though their getters still dereference the
                // session.
                if (_currentSession == null) {
                    return;
                }
                _currentSession.mindSyncSettings = value;
                OnSessionUpdated();
            }
        }
        public static Session.TextSubliminals TextSubliminals
        {
            get
            {
                return _currentSession.textSubliminals;
            }
            set
            {
                if (_currentSession == null)
                {
                    return;
                }
                _currentSession.textSubliminals = value;
                OnSessionUpdated();
            }
        }
        public static Session.SubliminalSettings TextSubliminalSettings
        {
            get
            {
                return _currentSession.TextSubliminalsSettings;
            }
            set
            {
                if (_currentSession == null)
                {
                    return;
                }
                _currentSession.TextSubliminalsSettings = value;
                OnSessionUpdated();
            }
        }
        public static Session.SubliminalSettings ImageSubliminalsSettings
        {
            get
            {
                return _currentSession.ImageSubliminalsSettings;
            }
            set
            {
                if (_currentSession == null)
                {
                    return;
                }
                _currentSession.ImageSubliminalsSettings = value;
                OnSessionUpdated();
            }
        }
        /// <summary>
        /// The temp folder is reset first, and the icon, picture list and file path with it, so
        /// nothing from the previous session carries over. SessionLoadedEvent is posted instead of
        /// an update, so the unsaved flag is left as it was.
        /// </summary>
        public static void Reinitialize() {
            SessionFileHandler.ResetTempFolder();
            _currentSession = new Session_1_1();
            _currentSession.Name = "NewSession1";
            _sessionIcon = null;
            _currentSessionPath = null;
            ReloadAllPicturesForSession();
            EventBus.Instance.PostEvent(new SessionLoadedEvent());
        }

        public static bool HasUnsavedChanges {
            get {
                return _hasUnsavedChanges;
            }
            set {
                // Every write posts SessionUpdatedSaveStatusEvent, even when the value does not
                // change.
                _hasUnsavedChanges = value;
                EventBus.Instance.PostEvent(new SessionUpdatedSaveStatusEvent());
            }
        }

        public static string AudioFileName {
            get {
                if (_currentSession != null && _currentSession.audiofile != null) {
                    return _currentSession.audiofile.Path;
                } else {
                    return "";
                }
            }
        }

        public static float AudioFileLength {
            get {
                if (_currentSession == null || _currentSession.audiofile == null) {
                    return 0f;
                }
                // A stored length of 0 or less triggers a measurement.
                // ReloadAudioLengthFromAudioFile leaves 0 on failure, so each later read tries
                // again.
                if(_currentSession.Audiolength <= 0)
                    ReloadAudioLengthFromAudioFile();
                return _currentSession.Audiolength;
            }
        }

        public static Sprite SessionIcon {
            get {
                return _sessionIcon;
            }
            set
            {
                // Setting the icon counts as an edit and posts SessionUpdatedEvent.
                _sessionIcon = value;
                OnSessionUpdated();
            }
        }

        /// <summary>
        /// The session must be loaded before the pictures are read. The event is posted after them
        /// so listeners see the new icon and pictures; then the loaded session counts as saved,
        /// whatever the listeners wrote back.
        /// </summary>
        public static void LoadSessionFile(String filePath) {
            SessionFileHandler.ResetTempFolder();
            _currentSession = SessionFileHandler.LoadSessionFile(filePath);
            _currentSessionPath = filePath;
            if (_currentSession.ContainsIconPng) {
                LoadIconFromSession();
            } else {
                _sessionIcon = null;
            }
            ReloadAllPicturesForSession();
            EventBus.Instance.PostEvent(new SessionLoadedEvent());
            HasUnsavedChanges = false;
        }

        private static void LoadIconFromSession() {
            // LoadIconFromSession and LoadIconFile share this one texture. LoadImage resizes it to
            // the decoded image, and any earlier icon sprite still points at the same texture.
            if (_texture == null) {
                _texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            }
            _texture.LoadImage(_currentSession.IconData);
            // Assigned to the field rather than the property, so reading an icon from a loaded
            // file is not counted as an edit.
            _sessionIcon = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), Vector2.zero);
        }

        private static void OnSessionUpdated() {
            // The update event goes out before the flag is set, so its listeners still read the
            // previous HasUnsavedChanges value; the status event follows.
            EventBus.Instance.PostEvent(new SessionUpdatedEvent());
            HasUnsavedChanges = true;
        }

        public static void SaveSessionFile() {
            WriteIconDataToSession();
            // Writes to _currentSessionPath, which is null for a session never loaded or saved
            // under a new name; MainViewModel checks HasSessionPath before calling this.
            SessionFileHandler.SaveSessionFile(_currentSession, _currentSessionPath);
            HasUnsavedChanges = false;
        }

        public static void SaveSessionFileAs(String filePath)
        {
            WriteIconDataToSession();
            SessionFileHandler.SaveSessionFile(_currentSession, filePath);
            _currentSessionPath = filePath;
            HasUnsavedChanges = false;
        }

        public static void SaveSessionCopy(String filePath)
        {
            WriteIconDataToSession();
            SessionFileHandler.SaveSessionFile(_currentSession, filePath);
        }

        /// <summary>
        /// Runs before every write: the icon is encoded again from SessionIcon's texture each time,
        /// and a null icon clears both the stored flag and the bytes.
        /// </summary>
        private static void WriteIconDataToSession() {
            if(SessionIcon == null) {
                _currentSession.ContainsIconPng = false;
                _currentSession.IconData = null;
            } else {
                _currentSession.ContainsIconPng = true;
                _currentSession.IconData = SessionIcon.texture.EncodeToPNG();
            }
        }

        /// <summary>
        /// Needs a current session. The old copied file is removed and the audio entry replaced
        /// with an empty one before anything is measured. This method posts no update and does not
        /// mark the session unsaved; SetAudioFileLoaded does both once it is given the file name.
        /// </summary>
        public static void LoadAudioAtPath(string filePath) {
            if (_currentSession != null && _currentSession.audiofile != null) {
                // First, remove previous audiofile
                SessionFileHandler.RemoveAudioFile(_currentSession.audiofile.Path);
            }
            _currentSession.audiofile = new Session.AudioFile();
            // Measurement is handed to Dispatcher.InvokeAsync rather than run inside this call.
            Dispatcher.InvokeAsync(() =>
            {
                LoadAudioForVerificationAndInfo(filePath);
            });
        }

        private static void LoadAudioForVerificationAndInfo(string filePath)
        {
            string ext = Path.GetExtension(filePath);
            if (ext != null)
            {

                // Extensions are compared in lower case, so ".MP3" is accepted. Any other type is
                // only logged, which leaves the empty audio entry and the old length in place.
                switch (ext.ToLowerInvariant())
                {
                    case ".ogg":
                        LoadAudioClipViaRuntimeAudioClipLoaderAndProceed(filePath);
                        break;
                    case ".mp3":
                        LoadAudioClipViaRuntimeAudioClipLoaderAndProceed(filePath);
                        break;
                    case ".wav":
                        LoadAudioClipViaRuntimeAudioClipLoaderAndProceed(filePath);
                        break;
                    default:
                        Debug.Log("unsupported file type: " + ext);
                        break;
                }
            }
        }

        private static void LoadAudioClipViaRuntimeAudioClipLoaderAndProceed(string audioFilePath)
        {
            AudioClip audioClip = RuntimeAudioClipLoader.Manager.Load(audioFilePath, true, true, true);
            // On failure nothing is stored and the file is not copied.
            if (audioClip == null)
            {
                Debug.LogError("could not load " + audioFilePath);
                return;
            }
            float audioLength = audioClip.length;
            // The length is stored before the copy step is queued, so it is already set when that
            // step runs.
            _currentSession.Audiolength = audioLength;
            RuntimeAudioClipLoader.Manager.ClearCache();

            Debug.Log("loaded file " + audioFilePath + " successfully, length is: " + audioLength);

            Dispatcher.InvokeAsync(() =>
            {
                SessionFileHandler.CopyAudioFileAndUpdateSessionModel(audioFilePath);
            });
        }

        public static void SetAudioFileLoaded(string fileName) {
            // Fills the entry created by LoadAudioAtPath, so that entry must be non-null.
            _currentSession.audiofile.Path = fileName;
            OnSessionUpdated();
        }

        /// <summary>
        /// Needs an existing audio entry, whose Path is read first. Afterwards AudioFileName
        /// returns an empty string and AudioFileLength returns 0.
        /// </summary>
        public static void ClearAudio() {
            // First, remove previous audiofile
            SessionFileHandler.RemoveAudioFile(_currentSession.audiofile.Path);

            _currentSession.audiofile = null;
            _currentSession.Audiolength = 0;
            OnSessionUpdated();
        }

        private static void ReloadAudioLengthFromAudioFile() {
            if (_currentSession == null || _currentSession.audiofile == null) {
                return;
            }

            // Reset first so that any failure below leaves 0, the value that makes the getter
            // retry.
            _currentSession.Audiolength = 0f;

            string justFileName = _currentSession.audiofile.Path;
            string audioFilePath = SessionFileHandler.getPathForAudioFile(justFileName);
            // An empty path from SessionFileHandler means there is nothing to measure, and the
            // length stays 0.
            if (audioFilePath.Length > 0) {
                AudioClip audioClip = RuntimeAudioClipLoader.Manager.Load(audioFilePath, false, true, true);
                if (audioClip == null)
                {
                    Debug.LogError("could not load " + audioFilePath);
                    return;
                }
                float audioLength = audioClip.length;
                _currentSession.Audiolength = audioLength;

                // The result is only logged, because the length has already been stored.
                if (audioClip.UnloadAudioData())
                {
                    Debug.Log("Unload successful!");
                }
                else
                {
                    Debug.Log("Unload failed!");
                }
            }
        }

        public static void LoadIconFile(string filePath) {
            byte[] fileData = File.ReadAllBytes(filePath);
            if (_texture == null) {
                _texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            }
            _texture.LoadImage(fileData);
            // Assigning through SessionIcon rather than the field posts SessionUpdatedEvent and
            // marks the session unsaved.
            SessionIcon = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), Vector2.zero);
        }

        public static void ReloadAllPicturesForSession() {
            // A fresh list is made each time, and a list obtained earlier from GetSublimPictures
            // keeps the old sprites, so callers must fetch it again after a reload. A null result
            // from SessionFileHandler throws and leaves the new list empty.
            _sessionSubliminalPictures = new List<Sprite>();
            string[] subliminalPictures = SessionFileHandler.GetSublimPictures();
            if (subliminalPictures == null) {
                throw new ArgumentNullException("SessionFileHandler.GetSublimPictures()");
            }
            foreach (string picturePath in subliminalPictures)
            {
                // Each sprite is named after its file name, without the directory.
                Sprite sr = LoadSprite(File.ReadAllBytes(picturePath), Path.GetFileName(picturePath));
                _sessionSubliminalPictures.Add(sr);
            }
        }


        private static Sprite LoadSprite(byte[] imageData, string fileName) {
            // Each picture gets its own texture, unlike the shared icon texture; LoadImage
            // replaces the 2x2 size.
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(imageData);
            Sprite sr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            sr.name = fileName;
            return sr;
        }

        public static List<Sprite> GetSublimPictures() {
            return _sessionSubliminalPictures;
        }

        /// <summary>
        /// The file handler changes the files first, then the list is rebuilt. No update event is
        /// posted, as the caller reloads its list itself; the session is marked unsaved.
        /// </summary>
        public static void AddSublimPictures(string[] filePaths) {
            SessionFileHandler.AddSublimPictures(filePaths);
            ReloadAllPicturesForSession();
            HasUnsavedChanges = true;
        }

        public static void RemoveSubliminalPicture(string selectedItemName) {
            SessionFileHandler.RemoveSubliminalPicture(selectedItemName);
            ReloadAllPicturesForSession();
            HasUnsavedChanges = true;
        }
    }
}
