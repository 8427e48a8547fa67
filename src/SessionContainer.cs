/*
 * Carries the descriptor of one session and passes it to a SessionInfoPresenter. The nested
 * descriptor holds what the hub shows for a session and formats its length.
 */
using UnityEngine;

public class SessionContainer : MonoBehaviour
{
    public SessionDescriptor session;

    public void SetInfoToSessionPresenter(SessionInfoPresenter sip)
    {
        sip.SetInfo(session);
    }

    /// <summary>
    /// Builds a descriptor from a Session's name and description with an empty filename. Icon and
    /// Length keep their defaults, and a Length of 0 is formatted as a real length.
    /// </summary>
    public SessionContainer(Session sessionInfos)
    {
        session = new SessionDescriptor();
        session.Title = sessionInfos.Name;
        session.Description = sessionInfos.Description;
        session.filename = string.Empty;
    }

    [System.Serializable]
    public class SessionDescriptor
    {
        public string filename;

        public string Title;

        [TextArea(3, 10)] public string Description;

        public Sprite Icon;

        public float Length;

        public bool isStandAloneScene;

        public string customSessionFeatures;

        public string getLengthFormatted()
        {
            // Only a Length at or below -1 means unknown; any other value, 0 included, goes to
            // SessionUtils for formatting.
            if (Length <= -1f)
            {
                return "Unknown, play once to determine";
            }

            return SessionUtils.getLengthFormatted(Length);
        }
    }
}
