/*
 * Shows a session icon on a button: either the given sprite, or a "none" text with the button's
 * centre filled when there is no sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OldSessionmaker
{
    public class SessionIconButton : MonoBehaviour
    {
        [SerializeField] private Image IconImage;
        [SerializeField] private Text NoneText;

        private Image ButtonImage;

        private void Start()
        {
            ButtonImage = GetComponent<Image>();
        }

        public void SetIcon(Sprite sprite)
        {
            // Unity's object truth test treats both null and destroyed sprites as absent.
            if (sprite)
            {
                NoneText.gameObject.SetActive(false);
                IconImage.gameObject.SetActive(true);
                IconImage.sprite = sprite;
                ButtonImage.fillCenter = false;
            }
            else
            {
                IconImage.gameObject.SetActive(false);
                IconImage.sprite = null;
                NoneText.gameObject.SetActive(true);
                ButtonImage.fillCenter = true;
            }
        }

    }
}
