/*
 * Ribbon menu view. On Start it creates a RibbonMenuViewModel and passes itself in through Init.
 * It exposes one setter per ribbon button, and each setter only switches that button's
 * interactable state. Nothing in this class decides which buttons are enabled; that decision
 * arrives through the IRibbonMenuView setters.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorradorSessionMaker
{
    /// <summary>
    /// This script handles the ribbon menu.
    /// Not using databinding for now, can be done tho.
    /// </summary>
    public class RibbonMenuViewFlat : MonoBehaviour, IRibbonMenuView
    {
        [SerializeField] private Button ButtonNew = null;
        [SerializeField] private Button ButtonLoad = null;
        [SerializeField] private Button ButtonSave = null;
        [SerializeField] private Button ButtonSaveAs = null;
        [SerializeField] private Button ButtonTransfer = null;
        [SerializeField] private Button ButtonFinalize = null;

        private RibbonMenuViewModel ribbonMenuViewModel;

        // Use this for initialization
        private void Start()
        {
            ribbonMenuViewModel = new RibbonMenuViewModel();
            // The setters use only the serialized buttons, so they work whenever the view model
            // calls them, including from inside Init.
            ribbonMenuViewModel.Init(this);
        }

        public void SetNewSessionEnabled(bool value)
        {
            // A false value leaves the button visible but greys it out and blocks clicks.
            ButtonNew.interactable = value;
        }

        public void SetLoadSessionEnabled(bool value)
        {
            ButtonLoad.interactable = value;
        }

        public void SetSaveSessionEnabled(bool value)
        {
            ButtonSave.interactable = value;
        }

        public void SetSaveAsEnabled(bool value)
        {
            ButtonSaveAs.interactable = value;
        }

        public void SetTransferWirelessEnabled(bool value)
        {
            ButtonTransfer.interactable = value;
        }

        public void SetFinalizeSessionEnabled(bool value)
        {
            ButtonFinalize.interactable = value;
        }
    }
}
