using UnityEngine;

namespace TorradorSessionMaker {
    /// <summary>
    /// Shows the root of one feature tab of the session maker and hides the others.
    /// </summary>
    public class FeaturesTabManager : MonoBehaviour {
        public enum FeatureTab {
            GENERAL,
            AUDIO,
            PICTURE_SUBLIMINALS,
            TEXT_SUBLIMINALS,
            TEXT_SCRIPT,
            MIND_SYNC,
            SPIRAL
        }

        /// <summary>
        /// One root per tab, in the order of FeatureTab.
        /// </summary>
        [SerializeField] private GameObject[] tabRoots;

        public void SetTab(FeatureTab tab) {
            for (int i = 0; i < tabRoots.Length; i++) {
                tabRoots[i].SetActive(i == (int)tab);
            }
        }
    }
}
