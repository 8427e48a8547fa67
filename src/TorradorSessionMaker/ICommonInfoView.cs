/*
 * Takes a session's name, description and looping flag, one setter for each.
 */
namespace TorradorSessionMaker {
    public interface ICommonInfoView {
        void SetName(string value);

        void SetDescription(string value);

        void SetIsLooping(bool value);
    }
}
