/*
 * Holds the session icon sprite chosen in the UI, mirrors it onto the icon button, and shows the
 * clear button only while editing is allowed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OldSessionmaker
{
    public class SessionIconHandler : MonoBehaviour
    {
        [SerializeField] private SessionIconButton iconButton;
        [SerializeField] private Button clearButton;

        private Sprite currentSprite;

        public void SetIcon(Sprite iconSprite)
        {
            currentSprite = iconSprite;
            iconButton.SetIcon(currentSprite);
        }

        public Sprite GetIcon()
        {
            return currentSprite;
        }

        /// <summary>
        /// The clear button is hidden rather than just disabled when editing is not allowed.
        /// </summary>
        public void SetInteractable(bool interactable)
        {
            iconButton.GetComponent<Button>().interactable = interactable;
            clearButton.gameObject.SetActive(interactable);
        }

    }
}
