/*
 * Lets the user step through a fixed array of named spiral sprites and stores the chosen name as
 * the current session's hypnotic effect. Index −1 means none, and the preview then shows the
 * sprite the image had at start. When a session is loaded or updated, event-bus callbacks reread
 * the stored name and select the matching spiral, or none if no name matches.
 */
using TorradorSessionMaker;
using static Session;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace OldSessionmaker
{
    public class SpiralChooser : MonoBehaviour
    {
        [SerializeField]
        public SpiralPrefab[] Spirals;

        [System.Serializable]
        public struct SpiralPrefab
        {
            public string name;
            public Sprite image;
        }

        [SerializeField] private Image spiralPreviewImage;
        /// <summary>
        /// −1 means no spiral; any other value indexes Spirals.
        /// </summary>
        private int currentSpiralIndex = -1;

        private Sprite noneSpiralSprite;

        /// <summary>
        /// Exact, case-sensitive name match with the first match winning. Any unmatched name,
        /// including an empty one, resets the choice to none and returns false.
        /// </summary>
        public bool SetSpiral(string spiralName)
        {
            for (int i = 0; i < Spirals.Length; i++)
            {
                if (Spirals[i].name.Equals(spiralName))
                {
                    currentSpiralIndex = i;
                    UpdateSpiralPreview();
                    return true;
                }
            }
            currentSpiralIndex = -1;
            UpdateSpiralPreview();
            return false;
        }

        /// <summary>
        /// From none (−1) this lands on the first spiral, and past the last it wraps to 0. The new
        /// name is written back into the session model.
        /// </summary>
        public void NextSpiral()
        {
            currentSpiralIndex++;
            if (currentSpiralIndex >= Spirals.Length)
            {
                currentSpiralIndex = 0;
            }
            UpdateSpiralPreview();
            TorradorSessionMaker.CurrentSessionModel.HypnoticEffect = GetCurrentSpiralName();
        }

        /// <summary>
        /// From none, −1 becomes −2 and wraps to the last spiral, as does stepping back from 0.
        /// </summary>
        public void PreviousSpiral()
        {
            currentSpiralIndex--;
            if (currentSpiralIndex < 0)
            {
                currentSpiralIndex = Spirals.Length - 1;
            }
            UpdateSpiralPreview();
            TorradorSessionMaker.CurrentSessionModel.HypnoticEffect = GetCurrentSpiralName();
        }


        private void UpdateSpiralPreview()
        {
            if(currentSpiralIndex == -1)
            {
                spiralPreviewImage.sprite = noneSpiralSprite;
            }
            else
            {
                spiralPreviewImage.sprite = Spirals[currentSpiralIndex].image;
            }
        }

        public string GetCurrentSpiralName()
        {
            if (currentSpiralIndex >= 0)
            {
                return Spirals[currentSpiralIndex].name;
            }
            return "";
        }

        /// <summary>
        /// The preview's authored sprite is saved as the none image before registering, so an event
        /// arriving later can already fall back to it.
        /// </summary>
        private void Start()
        {
            noneSpiralSprite = spiralPreviewImage.sprite;

            TorradorSessionMaker.EventBus.Instance.Register(this);
        }

        public void OnEvent(TorradorSessionMaker.CurrentSessionModel.SessionLoadedEvent e)
        {
            ReloadFromSession();
        }

        public void OnEvent(TorradorSessionMaker.CurrentSessionModel.SessionUpdatedEvent e)
        {
            ReloadFromSession();
        }

        private void ReloadFromSession()
        {
            SetSpiral(TorradorSessionMaker.CurrentSessionModel.HypnoticEffect);
        }

        /// <summary>
        /// Unregistering keeps the bus from calling into a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            TorradorSessionMaker.EventBus.Instance.Unregister(this);
        }

    }
}
