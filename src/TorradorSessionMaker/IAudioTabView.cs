/*
 * Takes the audio tab's file name and its length, both as strings.
 */
namespace TorradorSessionMaker {
    public interface IAudioTabView {
        void SetFilename(string newFilename);

        void SetAudioLength(string newLength);
    }
}
