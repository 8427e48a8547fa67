/*
 * Audio tab view. On Start it creates an AudioTabViewModel and passes itself in through Init,
 * which gives the view model this view's SetFilename and SetAudioLength setters for the two
 * labels. Clear clicks go straight to the view model. Browse opens a native dialog limited to mp3,
 * ogg and wav that starts in the audio folder stored in preferences. When a file is picked, the
 * handler stores that file's folder and then asks the view model to load the file.
 */
using TMPro;
using UnityEngine;

namespace TorradorSessionMaker
{
    /// <summary>
    /// Handles in audio tab of the session maker.
    /// Not using databinding for now, can be done tho.
    /// </summary>
    public class AudioTabViewFlat : MonoBehaviour, IAudioTabView
    {
        private AudioTabViewModel _audioTabViewModel;

        [SerializeField] private TextMeshProUGUI filename = null;
        [SerializeField] private TextMeshProUGUI audioLength = null;

        // Use this for initialization
        private void Start()
        {
            // The view model exists only from here on, so a button click that arrives before Start
            // would find it null.
            _audioTabViewModel = new AudioTabViewModel();
            _audioTabViewModel.Init(this);
        }

        // Update is called once per frame
        private void Update()
        {
        }

        public void OnClearButtonClicked()
        {
            _audioTabViewModel.clearAudioFile();
        }

        public void OnBrowseButtonClicked()
        {
            string initialFolder = _Project.SessionMaker.PreferencesModel.AudiofilePath;
            // The callback runs when the dialog closes, and a cancel skips both the preference
            // update and the load.
            NativeFileDialog.OpenFilePanel("Load Session", initialFolder,
                new[] {"mp3", "ogg", "wav"}, (canceled, filePath) =>
                {
                    if (canceled)
                    {
                        Debug.Log("[Open File] Canceled");
                        return;
                    }

                    Debug.Log("[Open File] Selected file: " + filePath);
                    // Stored before the load call, so the next browse starts in this folder even
                    // if loading throws.
                    _Project.SessionMaker.PreferencesModel.AudiofilePath = System.IO.Path.GetDirectoryName(filePath);
                    _audioTabViewModel.LoadAudiofileAtPath(filePath);
                });
        }

        public void SetFilename(string newFilename)
        {
            filename.text = newFilename;
        }

        public void SetAudioLength(string newLength)
        {
            audioLength.text = newLength;
        }
    }
}
