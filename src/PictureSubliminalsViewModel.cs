/*
 * Mirrors the session's subliminal pictures into spriteList and sends them to the registered view
 * under KEY_PICTURE_SUBLIMINALS as a list of objects. The list is reloaded from
 * CurrentSessionModel when the component is enabled and on session loaded or updated events.
 * Adding and removing pictures both go to the session model first and then reload, so spriteList
 * always follows the model.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TorradorSessionMaker;
using Newtonsoft.Json.Utilities;
using UnityEngine;

public class PictureSubliminalsViewModel : DatabindingViewModelBehavior
{
    public const string KEY_PICTURE_SUBLIMINALS = "KEY_PICTURE_SUBLIMINALS";

    public ObservableCollection<Sprite> spriteList = new ObservableCollection<Sprite>();

    private void SpriteListOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateValue(KEY_PICTURE_SUBLIMINALS, spriteList.AsEnumerable<Sprite>().ToList<object>());
    }

    private void Start()
    {
        EventBus.Instance.Register(this);
    }

    /// <summary>
    /// On first activation OnEnable runs before Start, so the first reload happens before the
    /// EventBus registration.
    /// </summary>
    private void OnEnable()
    {
        ReloadFromSession();
    }

    private void OnDestroy()
    {
        EventBus.Instance.Unregister(this);
    }

    public void OnEvent(CurrentSessionModel.SessionLoadedEvent e)
    {
        ReloadFromSession();
    }

    public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e)
    {
        ReloadFromSession();
    }

    private void ReloadFromSession()
    {
        var pictures = CurrentSessionModel.GetSublimPictures();
        // Clears and refills the existing collection instead of assigning a new one, so code
        // holding a reference to spriteList keeps seeing the current pictures.
        spriteList.Clear();
        spriteList.AddRange(pictures);

        UpdateAllValues();
    }

    public override void UpdateAllValues()
    {
        // ToList<object> copies the sprites into a new List<object>, which is the type the view's
        // list binding accepts.
        UpdateValue(KEY_PICTURE_SUBLIMINALS, spriteList.AsEnumerable<Sprite>().ToList<object>());
    }

    public void LoadPicture(string[] filePaths)
    {
        CurrentSessionModel.AddSublimPictures(filePaths);

        ReloadFromSession();
    }

    public void RemoveSubliminalPicture(string selectedItemName)
    {
        CurrentSessionModel.RemoveSubliminalPicture(selectedItemName);

        ReloadFromSession();
    }
}
