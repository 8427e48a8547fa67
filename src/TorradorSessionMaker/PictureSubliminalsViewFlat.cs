/*
 * View for the subliminal picture list, bound to PictureSubliminalsViewModel through one list
 * binding. Start prepares the binding and registers with the view model, which then pushes the
 * current sprites. The list widget's selection callbacks show the chosen sprite in a preview image
 * and enable the remove button. Adding opens a native multi-file dialog for jpg and png, stores
 * the folder and passes the paths to the view model. Removing asks the view model to drop the
 * picture by its sprite name and then clears the selection.
 */
using System.Collections.Generic;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace TorradorSessionMaker
{
    public class PictureSubliminalsViewFlat : DatabindingViewBehavior
    {
        public PictureSubliminalsViewModel viewModel;

        [SerializeField] private DataBindingSpriteListToListViewIconsSource subliminalPictures = null;

        [SerializeField] private Image previewImage = null;
        [SerializeField] private Button removeButton = null;

        [SerializeField] private ListViewIcons listViewIcons = null;
        /// <summary>
        /// Index of the selected item, or -1 after deselection. The list binding builds the
        /// widget's items in spriteList order, so the widget's index points to the same sprite in
        /// viewModel.spriteList.
        /// </summary>
        private int selectedIndex;

        // Use this for initialization
        private void Start()
        {
            // The bindings must exist before register, because register pushes all values at once.
            PrepareDataBindings();
            viewModel.register(this);
        }

        private void OnEnable()
        {
            // On first activation this runs before Start, when no view is registered yet, so the
            // view model drops that update.
            viewModel.UpdateAllValues();
        }

        protected override void PrepareDataBindings()
        {
            databindings = new List<DataBindingBase>();
            databindings.Add(subliminalPictures);

            InitDataBindings();
        }

        public void OnListItemSelected(int index)
        {
            selectedIndex = index;
            previewImage.sprite = viewModel.spriteList[index];
            previewImage.preserveAspect = true;
            // The preview is shown by setting the colour to white and hidden by setting it to
            // clear, instead of disabling the Image.
            previewImage.color = Color.white;
            removeButton.interactable = true;
        }

        public void OnListItemDeselected()
        {
            previewImage.sprite = null;
            previewImage.color = Color.clear;
            removeButton.interactable = false;
            selectedIndex = -1;
        }

        public void OnClickAddPicture()
        {
            string initialFolder = _Project.SessionMaker.PreferencesModel.ImagesPath;
            NativeFileDialog.OpenMultipleFilesPanel("Add Picture(s)", initialFolder, new[] {"jpg", "png"},
                (canceled, filePaths) =>
                {
                    if (canceled)
                    {
                        Debug.Log("[Add Picture(s)] Canceled");
                        return;
                    }

                    // Only the first chosen file's folder is stored as the next start folder.
                    _Project.SessionMaker.PreferencesModel.ImagesPath = System.IO.Path.GetDirectoryName(filePaths[0]);
                    viewModel.LoadPicture(filePaths);
                });
        }

        public void OnClickRemovePicture()
        {
            var selectedItem = viewModel.spriteList[selectedIndex];
            // Removal is requested by the sprite's name, the same name the list binding shows as
            // the item label.
            viewModel.RemoveSubliminalPicture(selectedItem.name);
            listViewIcons.Deselect(selectedIndex);
            // Resets the preview, the remove button and selectedIndex to -1, just as a user
            // deselection does.
            OnListItemDeselected();
        }
    }
}
