/*
 * View for the session icon, bound to SessionIconViewModel through three bindings: the icon
 * sprite, a button's interactable flag and a caption object's active state. Start prepares the
 * bindings and registers with the view model, which then pushes its values, and each later enable
 * asks for a refresh. Selecting an icon opens a native png/jpg dialog, stores the chosen folder in
 * PlayerPrefs and passes the file path to the view model to load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorradorSessionMaker
{
    public class SessionIconViewFlat : DatabindingViewBehavior
    {
        /// <summary>
        /// PlayerPrefs key for the last icon folder. When it is absent, the dialog starts at the
        /// user's desktop.
        /// </summary>
        public const string prefImagesPath = "lastImagesPath";
        public SessionIconViewModel viewModel;

        [SerializeField] private DataBindingSpriteToImage imageIcon = null;
        [SerializeField] private DataBindingBoolToButtonInteractable buttonInteractable = null;
        [SerializeField] private DataBindingBoolToGameObjectActive buttonCaptionActive = null;

        // Use this for initialization
        private void Start()
        {
            PrepareDataBindings();
            viewModel.register(this);
        }

        private void OnEnable()
        {
            viewModel.UpdateAllValues();
        }

        protected override void PrepareDataBindings()
        {
            // Each binding's name, set in the inspector, must equal a key the view model sends, or
            // that binding is never updated.
            databindings = new List<DataBindingBase>();
            databindings.Add(imageIcon);
            databindings.Add(buttonInteractable);
            databindings.Add(buttonCaptionActive);

            InitDataBindings();
        }

        public void OnClickSelectIcon()
        {
            Debug.Log("OnClickSelectIcon");
            string initialFolder = PlayerPrefs.GetString(prefImagesPath,
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
            NativeFileDialog.OpenFilePanel("Add Icon", initialFolder, new[] {"png", "jpg"}, (canceled, filePath) =>
            {
                if (canceled)
                {
                    Debug.Log("[Open File] Canceled");
                    return;
                }

                // Stored only after a file is picked, so cancelling keeps the previous start
                // folder.
                PlayerPrefs.SetString(prefImagesPath, System.IO.Path.GetDirectoryName(filePath));

                viewModel.LoadIconfile(filePath);
            });
        }
    }
}
