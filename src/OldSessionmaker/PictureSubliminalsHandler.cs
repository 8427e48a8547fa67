/*
 * Manages the subliminal pictures of a session. Adding opens a multi-file dialog for jpg/png
 * files, copies the chosen files into the session through the main-screen view model, and rebuilds
 * the icon list. The list is filled by a coroutine that loads one file per frame into a sprite.
 * The entry name is the file name, and deletion uses that name to remove the picture from the
 * session. Selecting an entry shows a preview scaled to fit a square whose side is taken from the
 * preview's initial width.
 */
using TorradorSessionMaker;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace OldSessionmaker
{
    public class PictureSubliminalsHandler : MonoBehaviour
    {
        public List<Sprite> Sprites;

        [SerializeField] private ListViewIcons listViewIcons;

        [SerializeField] private Image PreviewImage;
        /// <summary>
        /// Side length of the square the preview must fit in, captured in Start from the preview's
        /// authored width.
        /// </summary>
        private float desiredPreviewHeightWidth;
        [SerializeField] private MainscreenViewModel mainscreenViewModel;

        private void Start()
        {
            desiredPreviewHeightWidth = PreviewImage.rectTransform.sizeDelta.x;
        }

        private void OnEnable()
        {
            // Reloads the list only when it does not hold every picture, as after a load cut short
            // by disabling the panel; re-enabling a full list adds no duplicate entries.
            if(listViewIcons != null && listViewIcons.DataSource.Count != mainscreenViewModel.GetSublimPictures().Length)
            {
                UpdateList();
            }
        }

        public void OnClickAddPicture()
        {

            Sprites = new List<Sprite>();

            // Starts the dialog in the folder used last time, falling back to the desktop.
            string lastPath = PlayerPrefs.GetString("lastImagesPath", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            NativeFileDialog.OpenMultipleFilesPanel("Add Picture(s)", lastPath, new string[] { "jpg", "png" }, (bool canceled, string[] filePaths) =>
            {
                if (canceled)
                {
                    Debug.Log("[Add Picture(s)] Canceled");
                }
                else
                {                    
                    // Only the first file's folder is remembered for the next dialog.
                    PlayerPrefs.SetString("lastImagesPath", Path.GetDirectoryName(filePaths[0]));                    
                    LoadPicture(filePaths);                                       
                }
            });
        }

        private void LoadPicture(string[] filePaths)
        {
            mainscreenViewModel.CopyImagesToSession(filePaths);
            UpdateList();
        }

        public void UpdateList()
        {
            // The list is cleared before reloading, because the coroutine only appends items; an
            // earlier load still running is stopped, so it appends no second copy.
            StopAllCoroutines();
            listViewIcons.DataSource.Clear();
            StartCoroutine(LoadImagesCoroutine());            
        }

        /// <summary>
        /// Yields before each picture, so loading is spread one file per frame and a large set does
        /// not stall a single frame.
        /// </summary>
        IEnumerator LoadImagesCoroutine()
        {
            string[] allPicPaths = mainscreenViewModel.GetSublimPictures();
            for (int i = 0; i < allPicPaths.Length; i++)
            {
                yield return 1;
                // The file name becomes the sprite and item name, which OnClickDeletePicture later
                // passes to RemoveSubliminalPicture.
                Sprite sprite = LoadSprite(File.ReadAllBytes(allPicPaths[i]), Path.GetFileName(allPicPaths[i]));
                ListViewIconsItemDescription item = new ListViewIconsItemDescription();
                item.Icon = sprite;
                item.Name = sprite.name;
                listViewIcons.DataSource.Add(item);
            }
            yield return null;
        }

        private Sprite LoadSprite(byte[] iconData, string fileName)
        {
            // The 2×2 size is only an initial allocation, because LoadImage resizes the texture to
            // the decoded image.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(iconData);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            sprite.name = fileName;
            return sprite;
        }

        public void OnClickDeletePicture()
        {
            ListViewIconsItemDescription item = listViewIcons.SelectedItem;

            if (item == null)
            {
                return;
            }

            // After removal the list is rebuilt from the session's remaining pictures, and the
            // preview is hidden because it may show the deleted picture.
            mainscreenViewModel.RemoveSubliminalPicture(item.Name);
            UpdateList();
            PreviewImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Scales the longer side to the square size and shrinks the other side by the aspect
        /// ratio. Example: 800×400 with a 200 square gives 200×100. A square image takes the else
        /// branch and stays 200×200.
        /// </summary>
        public void OnItemSelected(int index, ListViewItem item)
        {
            ListViewIconsItemDescription itemDescription = listViewIcons.DataSource[index];

            PreviewImage.sprite = itemDescription.Icon;
            PreviewImage.gameObject.SetActive(true);
            int width = PreviewImage.sprite.texture.width;
            int height = PreviewImage.sprite.texture.height;
            float previewWidth = desiredPreviewHeightWidth;
            float previewHeight = desiredPreviewHeightWidth;
            if (width > height)
            {
                previewHeight = desiredPreviewHeightWidth * ((float)height / (float)width);
            }
            else
            {
                previewWidth = desiredPreviewHeightWidth * ((float)width / (float)height);
            }
            PreviewImage.rectTransform.sizeDelta = new Vector2(previewWidth, previewHeight);
        }

    }
}
