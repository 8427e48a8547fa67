/*
 * Drives one playback session. initFromSessionFile reads a stored session and configures the
 * spiral, mind-sync, text and picture subliminals, text script and audio from it, marking the
 * manager initialized once a length is settled. Update then counts down a short start delay,
 * starts the components together, counts down the session length and either restarts or exits.
 * Audio loads in a coroutine, so for audio sessions initialization completes only after the clip
 * arrives. On a first start with no stored lengths, the measured lengths are written back to the
 * session file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using RuntimeAudioClipLoader;
using UnityEngine;

public class SessionManager : MonoBehaviour
{
    /// <summary>
    /// Taken from the file, then replaced by the GeneralManager override when one is set; read when
    /// the session timer runs out.
    /// </summary>
    public bool SessionIsLooping;

    [SerializeField]
    [Header("Audio")]
    public AudioSource AudioFile;

    [Header("Subscripts")]
    public HypnoScriptPresenter HypnoScript;
    public TextSubliminalsManager TextSubliminalsManager;
    public BrainSyncDown MindSyncManager;
    public SpiralChanger SpiralChanger;
    public PictureSubliminalManager PictureSubliminalManager;

    [SerializeField]
    [Tooltip("Timer will be overriden if audio or hyponose are active")]
    private float sessionLength;
    /// <summary>
    /// Counts down first the start delay and then the session length; Update acts only while it is
    /// above zero.
    /// </summary>
    private float timer;
    private bool sessionRunning;
    /// <summary>
    /// Update does nothing until this is true; it is set once the session length is settled.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// When true, no lengths are written back to a file, Start loads the built-in script, and
    /// mind-sync is started through its hardcoded entry point.
    /// </summary>
    [SerializeField]
    [Tooltip("Use only if started from a session data file, must be checked before putting to builds, it will cause trouble!")]
    private bool OverrideForHardCodedSession;

    /// <summary>
    /// True only when the text script parsed; SetTimerFromSessionLength ignores the script length
    /// otherwise, unless the hardcoded override is on.
    /// </summary>
    private bool hypnoScriptLoaded;



    private Session_1_1 session;
    private String sessionFile;


    /// <summary>
    /// Does something only with the hardcoded override: with a script component it loads the
    /// built-in script and settles the timer; with neither audio nor script it needs a positive
    /// inspector length.
    /// </summary>
    void Start()
    {
        if ((AudioFile != null && AudioFile.clip != null) || HypnoScript != null)
        {

            if (HypnoScript != null && OverrideForHardCodedSession)
            {
                HypnoScript.LoadHardCodedSession();
                SetTimerFromSessionLength();
            }
        }
        else if (OverrideForHardCodedSession && sessionLength > 0.0f)
        {
            timer = 1.0f;
            SetTimerFromSessionLength();
            initialized = true;
        }
    }

    /// <summary>
    /// Expects a file name relative to the hidden session folder, as stored by the library list.
    /// Media sits in a folder named after the file without its extension; for example a.mmmcore
    /// uses a/sublimpics/ and a/ for audio.
    /// </summary>
    public void initFromSessionFile(String sessionFile)
    {
        this.sessionFile = sessionFile;
        String folder =  Application.persistentDataPath + "/."+SessionListHandler.version1PathSuffixOld;

        String filepath = folder + "/" + sessionFile;
        String folderout = folder + "/" + Path.GetFileNameWithoutExtension(filepath) + "/";
        BinaryFormatter bf = new BinaryFormatter { Binder = new SessionFileBinder() };
        var file = File.Open(filepath, FileMode.Open);
        Session_1_1 data = null;
        try
        {
            // Same two-object layout the library reader uses; on a read error data stays null and
            // the session quits below.
            Session parsedSession = (Session)bf.Deserialize(file);
            if (parsedSession.formatVersion == 1)
            {
                SessionAddendumV1 sessionAddendum = (SessionAddendumV1)bf.Deserialize(file);
                data = new Session_1_1(parsedSession, sessionAddendum);
            }
            else
            {
                data = new Session_1_1(parsedSession, null);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        this.session = data;
        file.Close();
        if (data == null)
        {
            QuitSession();
            return;
        }
        GeneralManager generalManager = FindObjectOfType<GeneralManager>();


        //loop
        SessionIsLooping = data.IsLooping;
        // FindObjectOfType must find a GeneralManager here; its loop override takes precedence
        // over the file's own setting.
        if (generalManager.overrideIsSet)
        {
            SessionIsLooping = generalManager.overrideShouldLoop;
        }

        //spiral
        if (!String.IsNullOrEmpty(data.HypnoticEffect))
        {
            SpiralChanger.SetSpiral(data.HypnoticEffect);
        }

        //brainwave script
        Session.MindSyncSettings mindSyncSettings = data.mindSyncSettings;
        // Mind-sync stays active only if at least one of its three outputs is on; otherwise its
        // object is switched off, so later start calls skip it because isActiveAndEnabled is
        // false.
        if (mindSyncSettings != null && (mindSyncSettings.UseBinauralBeats || mindSyncSettings.UseIsochronicTones || mindSyncSettings.UseSlowStrobe))
        {
            MindSyncManager.InitFromFileSettings(mindSyncSettings);
        }
        else
        {
            MindSyncManager.gameObject.SetActive(false);
        }

        //subliminal audio
        if (data.textSubliminals != null && !String.IsNullOrWhiteSpace(data.textSubliminals.Subliminals))
        {
            Session.TextSubliminals curSubliminal = data.textSubliminals;
            TextSubliminalsManager.SetupWithNewSublims(curSubliminal.Subliminals);
            if (data.TextSubliminalsSettings != null)
            {
                TextSubliminalsManager.SetSubliminalSettings(data.TextSubliminalsSettings);
            }
            TextSubliminalsManager.gameObject.SetActive(true);
        }
        else
        {
            // Only the component is disabled here, while the success branch activates the game
            // object.
            TextSubliminalsManager.enabled = false;
        }

        //picture subliminals
        if (Directory.Exists(folderout + "sublimpics/"))
        {
            var list = new List<string>();
            list.AddRange(Directory.GetFiles(folderout + "sublimpics/"));
            if (list.Count > 0)
            {
                PictureSubliminalManager.LoadSubliminalPictures(list.ToArray());
                if (data.ImageSubliminalsSettings != null)
                {
                    PictureSubliminalManager.SetSubliminalSettings(data.ImageSubliminalsSettings);
                }
                PictureSubliminalManager.gameObject.SetActive(true);
            }
            else
            {
                PictureSubliminalManager.enabled = false;
            }
        }
        else
        {
            PictureSubliminalManager.enabled = false;
        }

        //very special: text script
        var usehypnomeplus = !string.IsNullOrEmpty(data.textScript);
        HypnoScript.gameObject.SetActive(usehypnomeplus);
        if (usehypnomeplus)
        {
            hypnoScriptLoaded = HypnoScript.InitWithTextScript(data.textScript);
        }

        // audio
        if (data.audiofile != null && !String.IsNullOrEmpty(data.audiofile.Path))
        {

            string path = folderout + data.audiofile.Path;

            Debug.Log("audiofilepath: " + path);
            var ext = Path.GetExtension(path);
            if (!string.IsNullOrEmpty(ext))
            {
                // The three supported extensions all go through the runtime loader, which settles
                // the length later. Any other extension, or none, skips audio and settles the
                // length right away.
                switch (ext.ToLowerInvariant())
                {
                    case ".ogg":
                        StartCoroutine(LoadClipViaRacl(path));
                        break;
                    case ".mp3":
                        StartCoroutine(LoadClipViaRacl(path));
                        break;
                    case ".wav":
                        StartCoroutine(LoadClipViaRacl(path));
                        break;
                    default:
                        Debug.Log("unsupported file type: " + ext);
                        SetTimerFromSessionLength();
                        initialized = true;
                        break;
                }
            }
            else
            {
                SetTimerFromSessionLength();
                initialized = true;
            }
        }
        else
        {
            SetTimerFromSessionLength();
            initialized = true;
        }
    }

    /// <summary>
    /// Tries the runtime clip loader first; if it throws, loadClip takes over and itself assigns
    /// the clip and completes initialization.
    /// </summary>
    private IEnumerator LoadClipViaRacl(string audiofilepath)
    {
        AudioClip clip = null;
        bool successfulLoad = false;
        try
        {
            Debug.Log("LoadClipViaRacl " + audiofilepath);
            clip = RuntimeAudioClipLoader.Manager.Load(audiofilepath, true, false, false); //we might want to add the files here if the plugin is to be used in other contexts
            var x = RuntimeAudioClipLoader.Manager.GetAudioClipLoadState(clip);
            successfulLoad = true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            StartCoroutine(loadClip(audiofilepath));
        }
        if (successfulLoad)
        {
            // Waits one frame before assigning the clip and settling the length.
            yield return 1;
            AudioFile.clip = clip;
            SetTimerFromSessionLength();
            initialized = true;
        }
    }

    private IEnumerator loadClip(string path)
    {
        Debug.Log("loadClip " + path);
        // Turning the local path into a file URI escapes special characters so the request can
        // open it.
        string containingAUrlPath = new System.Uri(path).AbsoluteUri; //to handle special chars
        Debug.Log("urlpath: "+ containingAUrlPath);
        Uri myUri;
        if (Uri.TryCreate(containingAUrlPath, UriKind.Absolute, out myUri))
        {
            WWW www = new WWW(containingAUrlPath);
            AudioClip clip = www.GetAudioClip(false);

            // Yields on the request until the clip is loaded or has failed; in both cases the clip
            // is assigned and initialization completes.
            while (clip.loadState != AudioDataLoadState.Loaded && clip.loadState != AudioDataLoadState.Failed)
            {
                Debug.Log("loading file... " + clip.loadState);
                yield return www;
            }

            AudioFile.clip = clip;

            SetTimerFromSessionLength();

            initialized = true;
        }
        else
        {
            Debug.LogError("loadClip of \"" + path + "\" failed");
        }
    }

    /// <summary>
    /// Delay in seconds between initialization and the session start.
    /// </summary>
    public float SecondsToStart = 5;
    /// <summary>
    /// used to prioritize the actual session length over given timer values in some contexts.
    /// Mostly it is used as the secondary value when length is not given from an audio clip
    /// </summary>
    private void SetTimerFromSessionLength()
    {
        // Priority: the audio clip length, then the larger of that and the script length, then the
        // mind-sync custom length, then ten minutes. The inspector value stands if no source
        // replaces it and it is at least one second. For example, audio 300 and script 420 give
        // 420; with neither and custom length 0 the result is 600.
        if (AudioFile != null && AudioFile.clip != null)
        {
            sessionLength = AudioFile.clip.length;
            Debug.Log("setting sessionLength from audioclip: " + sessionLength);
            initialized = true;
        }

        if (HypnoScript != null)
        {
            if (hypnoScriptLoaded || OverrideForHardCodedSession)
            {
                sessionLength = Mathf.Max(sessionLength, HypnoScript.getLength());
                Debug.Log("setting sessionLength from MAX(HypnoScript,audioclip): " + sessionLength);
                initialized = true;
            }
        }
        if (sessionLength < 1.0f)
        {
            sessionLength = MindSyncManager.GetCustomLength();
            if (sessionLength < 1.0f)
            {
                sessionLength = 10 * 60.0f;
            }
            Debug.Log("setting sessionLength: " + sessionLength);
            initialized = true;
        }
        // The timer first counts the start delay, not the session; StartSession later reloads it
        // with sessionLength.
        timer = SecondsToStart;
    }

    /// <summary>
    /// One timer serves two phases: when it first runs out the session starts, and when it runs out
    /// again the session ends, then restarts with a fresh length if looping or exits otherwise.
    /// </summary>
    void Update()
    {
        if (!initialized) return;
        if (timer > 0.0f)
        {
            timer -= Time.deltaTime;
            if (timer <= 0.0f)
            {
                if (!sessionRunning)
                {
                    StartSession();
                    return;
                }
                sessionRunning = false;
                if (SessionIsLooping)
                {
                    RestartSession();
                    timer = sessionLength;
                }
                else
                {
                    QuitSession();
                }
            }
        }
    }

    private void QuitSession()
    {
        // Exits through the scene's QuitSessionOnEscape when one exists; otherwise nothing happens
        // and Update stays idle because the timer is spent.
        var exiter = FindObjectOfType<QuitSessionOnEscape>();
        if (exiter)
        {
            exiter.ExitSession();
        }
    }

    private void RestartSession()
    {
        // IMPORTANT: if you change stuff here, also modify StartSession()

        sessionRunning = true;
        timer = sessionLength;
        if (AudioFile != null)
        {
            AudioFile.Play();
        }
        if (HypnoScript != null)
        {
            HypnoScript.RestartScript();
        }

        if (MindSyncManager != null && MindSyncManager.isActiveAndEnabled)
        {
            MindSyncManager.SetSessionTime(SessionIsLooping ? -1.0f : sessionLength);
            if (OverrideForHardCodedSession)
            {
                MindSyncManager.HardcodedSessionStartNow();
            }
            else
            {
                MindSyncManager.StartNow();
            }
        }
    }

    /// <summary>
    /// A file session whose stored audio, mind-sync and script lengths are all zero or below gets
    /// the measured lengths copied in and is saved with formatVersion 1, so the library can then
    /// show a length. The start steps after that match RestartSession.
    /// </summary>
    void StartSession()
    {
        // IMPORTANT: if you change stuff here, also modify RestartSession()

        if (!OverrideForHardCodedSession && session.Audiolength <= 0 && session.mindSyncSettings?.CustomLength <= 0 && session.textscriptLength <= 0)
        {
            if (AudioFile != null && AudioFile.clip != null)
            {
                session.Audiolength = AudioFile.clip.length;
            }
            if (HypnoScript != null && hypnoScriptLoaded)
            {
                session.textscriptLength = HypnoScript.getLength();
            }
            session.mindSyncSettings.CustomLength = MindSyncManager.GetCustomLength();
            session.formatVersion = 1;// its version 1.2. or in delta code  _increase by 1_bit_

            //write changes to file system!!!
            String folder =  Application.persistentDataPath + "/."+SessionListHandler.version1PathSuffixOld;

            String filepath = folder + "/" + sessionFile;
            String folderout = folder + "/" + Path.GetFileNameWithoutExtension(filepath) + "/";
            BinaryFormatter bf = new BinaryFormatter();

            // FileMode.Create truncates the file, so the whole session is rewritten as core then
            // addendum, the order both readers expect.
            var file = File.Open(filepath, FileMode.Create);
            bf.Serialize(file, session.getSessionCore());
            bf.Serialize(file, session.getAddedndumV1());
            file.Close();

        }


        sessionRunning = true;
        timer = sessionLength;
        if (AudioFile != null)
        {
            AudioFile.Play();
        }
        if (HypnoScript != null)
        {
            HypnoScript.RestartScript();
        }

        if (MindSyncManager != null && MindSyncManager.isActiveAndEnabled)
        {
            MindSyncManager.SetSessionTime(SessionIsLooping ? -1.0f : sessionLength);
            if (OverrideForHardCodedSession)
            {
                MindSyncManager.HardcodedSessionStartNow();
            }
            else
            {
                MindSyncManager.StartNow();
            }
        }
    }
}
