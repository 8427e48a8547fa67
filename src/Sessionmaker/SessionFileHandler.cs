using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using TorradorSessionMaker;
using UnityEngine;

namespace Sessionmaker {
    /// <summary>
    /// Reads and writes .torrador files and keeps the files of the open session in a working folder.
    /// A file X.torrador is a zip holding X.mmmcore (the Session, then its SessionAddendumV1 when
    /// formatVersion is 1) and the folder X/ with the audio file and the pictures in X/sublimpics/.
    /// </summary>
    public static class SessionFileHandler {
        private const string SublimPicsFolder = "sublimpics";

        private static string TempFolder => Application.persistentDataPath + "/SessionMakerTemp";

        private static string SublimPicsPath => TempFolder + "/" + SublimPicsFolder;

        public static void ResetTempFolder() {
            if (Directory.Exists(TempFolder)) {
                Directory.Delete(TempFolder, true);
            }
            Directory.CreateDirectory(TempFolder);
        }

        /// <summary>
        /// Unpacks the file and puts its session folder's files into the working folder.
        /// </summary>
        public static Session_1_1 LoadSessionFile(string path) {
            string unpacked = Application.persistentDataPath + "/SessionMakerUnpacked";
            if (Directory.Exists(unpacked)) {
                Directory.Delete(unpacked, true);
            }
            ZipFile.ExtractToDirectory(path, unpacked);
            string coreFile = Directory.GetFiles(unpacked, "*.mmmcore").First();
            Session_1_1 session;
            using (FileStream stream = File.OpenRead(coreFile)) {
                BinaryFormatter formatter = new BinaryFormatter { Binder = new SessionFileBinder() };
                Session core = (Session)formatter.Deserialize(stream);
                SessionAddendumV1 addendum = core.formatVersion == 1 ? (SessionAddendumV1)formatter.Deserialize(stream) : null;
                session = new Session_1_1(core, addendum);
            }
            string sessionFolder = unpacked + "/" + Path.GetFileNameWithoutExtension(coreFile);
            if (Directory.Exists(sessionFolder)) {
                foreach (string file in Directory.GetFiles(sessionFolder, "*", SearchOption.AllDirectories)) {
                    string target = TempFolder + "/" + Path.GetRelativePath(sessionFolder, file);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
            }
            Directory.Delete(unpacked, true);
            return session;
        }

        /// <summary>
        /// Writes the session and the working folder's files under the target's own name.
        /// </summary>
        public static void SaveSessionFile(Session_1_1 session, string path) {
            session.formatVersion = 1;
            string name = Path.GetFileNameWithoutExtension(path);
            string written = path + ".writing";
            using (ZipArchive archive = ZipFile.Open(written, ZipArchiveMode.Create)) {
                using (Stream core = archive.CreateEntry(name + ".mmmcore").Open()) {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(core, session.getSessionCore());
                    formatter.Serialize(core, session.getAddedndumV1());
                }
                archive.CreateEntry(name + "/");
                if (Directory.Exists(TempFolder)) {
                    foreach (string file in Directory.GetFiles(TempFolder, "*", SearchOption.AllDirectories)) {
                        archive.CreateEntryFromFile(file, name + "/" + Path.GetRelativePath(TempFolder, file).Replace('\\', '/'));
                    }
                }
            }
            File.Move(written, path, true);
        }

        /// <summary>
        /// The working folder path of that audio file, or "" when it is not there.
        /// </summary>
        public static string getPathForAudioFile(string fileName) {
            string path = TempFolder + "/" + fileName;
            return !string.IsNullOrEmpty(fileName) && File.Exists(path) ? path : "";
        }

        public static void CopyAudioFileAndUpdateSessionModel(string path) {
            Directory.CreateDirectory(TempFolder);
            string fileName = Path.GetFileName(path);
            File.Copy(path, TempFolder + "/" + fileName, true);
            CurrentSessionModel.SetAudioFileLoaded(fileName);
        }

        public static void RemoveAudioFile(string fileName) {
            string path = getPathForAudioFile(fileName);
            if (path.Length > 0) {
                File.Delete(path);
            }
        }

        public static void AddSublimPictures(string[] paths) {
            Directory.CreateDirectory(SublimPicsPath);
            foreach (string path in paths) {
                File.Copy(path, SublimPicsPath + "/" + Path.GetFileName(path), true);
            }
        }

        /// <summary>
        /// The pictures' paths, sorted; an empty array when there are none.
        /// </summary>
        public static string[] GetSublimPictures() {
            if (!Directory.Exists(SublimPicsPath)) {
                return new string[0];
            }
            return Directory.GetFiles(SublimPicsPath).OrderBy(p => p, System.StringComparer.Ordinal).ToArray();
        }

        public static void RemoveSubliminalPicture(string fileName) {
            string path = SublimPicsPath + "/" + fileName;
            if (File.Exists(path)) {
                File.Delete(path);
            }
        }
    }
}
