using Sessionmaker;
using UnityEngine;

namespace OldSessionmaker
{
    /// <summary>
    /// The earlier editors' access to the session's subliminal pictures in the session maker's working
    /// folder.
    /// </summary>
    public class MainscreenViewModel : MonoBehaviour
    {
        public void CopyImagesToSession(string[] paths)
        {
            SessionFileHandler.AddSublimPictures(paths);
        }

        public string[] GetSublimPictures()
        {
            return SessionFileHandler.GetSublimPictures();
        }

        public void RemoveSubliminalPicture(string name)
        {
            SessionFileHandler.RemoveSubliminalPicture(name);
        }
    }
}
