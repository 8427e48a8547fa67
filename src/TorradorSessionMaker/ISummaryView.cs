/*
 * Takes the summary's title, description, length as formatted text, and looping flag.
 */
namespace TorradorSessionMaker {
    public interface ISummaryView {
        void SetTitle(string value);

        void SetDescription(string value);

        void SetLength(string value);

        void SetLooping(bool value);
    }
}
