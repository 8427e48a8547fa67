/*
 * Holds a session's editable fields and converts them to and from the Session data object.
 * CreateSessionData copies the fields into a new Session and encodes the icon sprite to PNG bytes.
 * LoadSessionFromData copies them back and decodes the icon. LoadSessionFromFinalData takes only
 * the name, description and icon from a final description, so every other field keeps whatever
 * value it held before. The icon travels as a sprite in the model and as PNG bytes plus a
 * ContainsIconPng flag in the data.
 */
using TorradorSessionMaker;
using static Session;
using UnityEngine;

namespace OldSessionmaker
{
    /// <summary>
    /// The editable session state that is converted to and from Session data.
    /// </summary>
    public class SessionModel
    {
        private string title = "placeholderTitle";
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        private string description = "placeholderDesciption";
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        private string audioFile = "";
        public string AudioFile
        {
            get
            {
                return audioFile;
            }
            set
            {
                audioFile = value;
            }
        }


        private string subliminals = "";
        public string Subliminals
        {
            get
            {
                return subliminals;
            }
            set
            {
                subliminals = value;
            }
        }

        private string hypnoticEffect = "";
        public string HypnoticEffect
        {
            get
            {
                return hypnoticEffect;
            }
            set
            {
                hypnoticEffect = value;
            }
        }

        private bool isLooping;
        public bool IsLooping
        {
            get => isLooping;
            set => isLooping = value;
        }

        private string iconFile = "";
        public string IconFile
        {
            get { return iconFile; }
            set { iconFile = value; }
        }

        /// <summary>
        /// Stored only as a sprite. CreateSessionData re-encodes its texture to PNG, so loading and
        /// then saving produces fresh PNG bytes, not the original file.
        /// </summary>
        public Sprite IconSprite;

        private string textScript = "";
        public string TextScript
        {
            get { return textScript; }
            set { textScript = value; }
        }

        /// <summary>
        /// May be null after loading data without it. CreateSessionData substitutes a
        /// default-constructed object so the saved session always has one.
        /// </summary>
        private MindSyncSettings mindSyncSettings;
        public MindSyncSettings MindSyncSettings
        {
            get
            {
                return mindSyncSettings;
            }
            set
            {
                mindSyncSettings = value;
            }
        }
        private SubliminalSettings textSubliminalsSettings;
        public SubliminalSettings TextSubliminalsSettings
        {
            get { return textSubliminalsSettings; }
            set { textSubliminalsSettings = value; }
        }
        private SubliminalSettings imageSubliminalsSettings;
        public SubliminalSettings ImageSubliminalsSettings
        {
            get { return imageSubliminalsSettings; }
            set { imageSubliminalsSettings = value; }
        }

        public Session CreateSessionData()
        {
            Session session = new Session();
            session.Name = title;
            session.Description = description;
            session.audiofile = new AudioFile();
            session.audiofile.Path = audioFile;
            // A new TextSubliminals is always written, even when the string is empty. The loader
            // maps a missing one back to an empty string.
            session.textSubliminals = new TextSubliminals();
            session.textSubliminals.Subliminals = subliminals;
            session.HypnoticEffect = hypnoticEffect;
            session.mindSyncSettings = mindSyncSettings == null ? new MindSyncSettings() : mindSyncSettings;
            session.IsLooping = isLooping;
            session.textScript = textScript;
            // The flag and the bytes are set together; without an icon, IconData is left unset and
            // the flag is false.
            session.ContainsIconPng = IconSprite != null;
            if (IconSprite != null)
            {
                session.IconData = IconSprite.texture.EncodeToPNG();
            }
            session.TextSubliminalsSettings = textSubliminalsSettings;
            session.ImageSubliminalsSettings = imageSubliminalsSettings;
            return session;
        }

        /// <summary>
        /// Replaces every model field with the data's values. The text subliminals string is the
        /// only field that gets a fallback when absent; the others, including settings objects, are
        /// taken as they are, even if null.
        /// </summary>
        public void LoadSessionFromData(Session data)
        {
            title = data.Name;
            description = data.Description;
            audioFile = data.audiofile.Path;
            if (data.textSubliminals != null)
            {
                subliminals = data.textSubliminals.Subliminals;
            }
            else
            {
                subliminals = "";
            }
            hypnoticEffect = data.HypnoticEffect;
            mindSyncSettings = data.mindSyncSettings;
            isLooping = data.IsLooping;
            textScript = data.textScript;
            LoadIconSprite(data.ContainsIconPng, data.IconData);
            textSubliminalsSettings = data.TextSubliminalsSettings;
            imageSubliminalsSettings = data.ImageSubliminalsSettings;

        }

        /// <summary>
        /// The flag, not the byte array, decides whether a sprite is created. The 2×2 texture is
        /// resized by LoadImage to the decoded image, and the sprite covers the whole texture with
        /// its pivot at the bottom-left corner.
        /// </summary>
        private void LoadIconSprite(bool containsIconPng, byte[] iconData)
        {
            if (containsIconPng)
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(iconData);
                IconSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            }
            else
            {
                IconSprite = null;
            }
        }

        public void LoadSessionFromFinalData(FinalSessionDescription data)
        {
            title = data.Name;
            description = data.Description;                        
            LoadIconSprite(data.ContainsIconPng, data.IconData);            
        }
    }
}
