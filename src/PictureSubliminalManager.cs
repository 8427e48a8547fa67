/*
 * Shows short-lived picture subliminals by cycling through a pool of PictureSubliminal objects
 * parented to the main camera. Textures come from one of two places: from Resources in Start, when
 * OverrideForHardcoded is set, or from image files passed to LoadSubliminalPictures. Either path
 * fills the pool and then sets running. Each frame, Update counts down Interval. When it runs out,
 * ShowNextSublim copies the current timing, alpha and scale values into the next pooled picture,
 * moves it to a random spot and calls Appear. Values set through SetSubliminalSettings take effect
 * from the next picture shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class PictureSubliminalManager : MonoBehaviour
{
    /// <summary>
    /// Folder under a Resources directory that Start loads from, but only when the textures list is
    /// empty.
    /// </summary>
    public string resourcePath = "SubliminalPics";

    /// <summary>
    /// Pictures to pick from at random; LoadSubliminalPicturesAsync replaces the whole list.
    /// </summary>
    public List<Texture> textures;

    public float Interval = 1f;

    public List<PictureSubliminal> SublimPics;

    /// <summary>
    /// Target pool size, and also the point where currentSublimIndex wraps, so pool entries at or
    /// beyond this count are never shown.
    /// </summary>
    public int SublimPicsToSpawn = 1;

    public float FadeInTime = 0.1337f;

    public float FadeOutTime = 0.1337f;

    public float StayTime = 0.1337f;

    /// <summary>
    /// A value at or below zero keeps the fixed StayTime; a value above zero makes each picture
    /// pick a random stay between StayTimeMin and StayTimeMax.
    /// </summary>
    public float StayTimeMin = -1f;

    public float StayTimeMax = -1f;

    public float MaxAlpha = 1f;

    public float minScale = 1f;

    public float maxScale = 2f;

    public GameObject SublimPicPrefab;

    public int DebugIndex;

    public bool DebugTrigger;

    /// <summary>
    /// Pool slot used by the next ShowNextSublim; it wraps to 0 at SublimPicsToSpawn.
    /// </summary>
    private int currentSublimIndex;

    private float countDown;

    public bool OverrideForHardcoded;

    /// <summary>
    /// Update does nothing until this is set, so no picture is shown before textures and the pool
    /// exist.
    /// </summary>
    private bool running;

    // Start is called before the first frame update
    private void Start()
    {
        // Without this flag Start does nothing, and display only begins once
        // LoadSubliminalPictures finishes.
        if (OverrideForHardcoded)
        {
            SpawnSublimanalPictures();
            countDown = Interval;

            try
            {
                // Textures assigned in the Inspector take priority; Resources are loaded only when
                // the list is null or empty.
                if (textures == null || textures.Count == 0)
                {
                    textures = new List<Texture>();
                    foreach (Texture item in Resources.LoadAll(resourcePath, typeof(Texture)).Cast<Texture>())
                    {
                        Debug.Log(item.name);
                        textures.Add(item);
                    }
                }

                // running is set only when there is at least one texture, because ShowNextSublim
                // indexes into textures.
                if (textures.Count > 0)
                {
                    running = true;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Proper Method failed with the following exception: ");
                Debug.Log(e);
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (!running)
        {
            return;
        }

        countDown -= Time.deltaTime;

        if (countDown < 0f)
        {
            // Adding Interval instead of resetting to it carries the overshoot into the next wait:
            // with Interval 1 and countDown at -0.03, the next picture comes 0.97 s later. At most
            // one picture is shown per frame.
            countDown += Interval;
            ShowNextSublim();
        }
        else if (DebugTrigger)
        {
            // The debug trigger is only checked in frames without a scheduled picture, and the
            // pool is grown first so the extra picture has a free slot.
            DebugTrigger = false;
            CheckAndIncreasePoolSize();
            ShowNextSublim();
        }
    }

    private void CheckAndIncreasePoolSize()
    {
        // Number of pictures that can be visible at once: one full show time divided by Interval.
        // With 0.1337 s fade in, fade out and stay and an Interval of 0.2, (0.4011 / 0.2) + 1 =
        // 3.0055, which truncates to 3, so the pool grows to 3.
        float neededPics = (FadeInTime + FadeOutTime + Mathf.Max(StayTimeMax, StayTime)) / Interval;
        if ((int)(neededPics + 1f) > SublimPicsToSpawn)
        {
            SublimPicsToSpawn = (int)(neededPics + 1f);
            SpawnSublimanalPictures();
        }
    }

    public void LoadSubliminalPictures(string[] allPicPaths)
    {
        StartCoroutine(LoadSubliminalPicturesAsync(allPicPaths));
    }

    /// <summary>
    /// Each file is read synchronously, but the coroutine yields once per file so that loading many
    /// pictures is spread over several frames.
    /// </summary>
    private IEnumerator LoadSubliminalPicturesAsync(string[] allPicPaths)
    {
        textures = new List<Texture>();
        for (int i = 0; i < allPicPaths.Length; i++)
        {
            byte[] data = File.ReadAllBytes(allPicPaths[i]);
            // The 2×2 size is only a placeholder; LoadImage resizes the texture to match the
            // decoded image.
            Texture2D texture2D = new Texture2D(2, 2);
            texture2D.LoadImage(data);
            textures.Add(texture2D);
            yield return null;
        }

        countDown = Interval;
        if (textures.Count > 0)
        {
            // The pool is never larger than the number of pictures: with 5 slots and 3 textures,
            // SublimPicsToSpawn becomes 3.
            SublimPicsToSpawn = Math.Min(textures.Count, SublimPicsToSpawn);
            SpawnSublimanalPictures();
            running = true;
        }

        yield return null;
    }

    /// <summary>
    /// StayTime itself is not copied. With a StayMin above zero, each picture uses a random stay
    /// instead of StayTime.
    /// </summary>
    public void SetSubliminalSettings(Session.SubliminalSettings settings)
    {
        FadeInTime = settings.FadeInTime;
        FadeOutTime = settings.FadeOutTime;
        StayTimeMin = settings.StayMin;
        StayTimeMax = settings.StayMax;
        MaxAlpha = settings.MaxOpacity;
        Interval = settings.Interval;
        minScale = settings.ScaleMin;
        maxScale = settings.ScaleMax;
    }

    private void ShowNextSublim()
    {
        UnityEngine.Random.Range(0, textures.Count - 1);
        SublimPics[currentSublimIndex].transform.localPosition = NewRandomSubliminalPosition();
        SublimPics[currentSublimIndex].SetTexture(textures[UnityEngine.Random.Range(0, textures.Count)]);

        // With an XR device, half of the pictures go to a single eye: 25% to the LeftEye layer,
        // 25% to the RightEye layer, and the rest stay on layer 0.
        if (UnityEngine.XR.XRDevice.isPresent && UnityEngine.Random.value < 0.5f)
        {
            SublimPics[currentSublimIndex].gameObject.layer = (UnityEngine.Random.value < 0.5f) ? LayerMask.NameToLayer("LeftEye") : LayerMask.NameToLayer("RightEye");
        }
        else
        {
            SublimPics[currentSublimIndex].gameObject.layer = 0;
        }

        var stayTime = StayTime;

        if (StayTimeMin > 0f)
        {
            // The float overload of Random.Range picks a value between StayTimeMin and
            // StayTimeMax.
            stayTime = UnityEngine.Random.Range(StayTimeMin, StayTimeMax);
        }

        // The settings are copied into the picture on every show, so changes made by
        // SetSubliminalSettings apply to the next picture without touching ones already visible.
        SublimPics[currentSublimIndex].FadeInTime = FadeInTime;
        SublimPics[currentSublimIndex].FadeOutTime = FadeOutTime;
        SublimPics[currentSublimIndex].MaxAlpha = MaxAlpha;
        SublimPics[currentSublimIndex].StayTime = stayTime;
        SublimPics[currentSublimIndex].minScale = minScale;
        SublimPics[currentSublimIndex].maxScale = maxScale;
        SublimPics[currentSublimIndex].Appear();
        currentSublimIndex++;
        if (currentSublimIndex >= SublimPicsToSpawn)
        {
            currentSublimIndex = 0;
        }
    }

    /// <summary>
    /// The position is local to the main camera, the pictures' parent. x lies in -2..2, z in 5..7,
    /// and y in 1..3 with its sign flipped half the time, so a picture never appears within 1 unit
    /// of the vertical centre.
    /// </summary>
    private static Vector3 NewRandomSubliminalPosition()
    {
        Vector3 result = default(Vector3);
        result.x = UnityEngine.Random.Range(-2f, 2f);
        result.y = UnityEngine.Random.Range(1f, 3f);
        result.z = UnityEngine.Random.Range(5f, 7f);

        // The int overload of Random.Range excludes its upper bound, so this returns 0 or 1.
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            result.y = -result.y;
        }

        return result;
    }

    /// <summary>
    /// Only adds pictures until the pool reaches SublimPicsToSpawn; it never removes any, so
    /// lowering the target leaves the extra pictures in place.
    /// </summary>
    private void SpawnSublimanalPictures()
    {
        if (SublimPics == null)
        {
            SublimPics = new List<PictureSubliminal>(SublimPicsToSpawn);
        }

        for (int i = SublimPics.Count; i < SublimPicsToSpawn; i++)
        {
            var instance = TorradorSceneManager.GetInstance().InstantiateSceneObject(SublimPicPrefab, Vector3.zero, Quaternion.identity);
            instance.transform.SetParent(Camera.main.transform);
            // The int overload of Random.Range gives -2, -1, 0 or 1, so the starting offsets are
            // whole numbers.
            instance.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2, 2), UnityEngine.Random.Range(-2, 2), 6f);
            instance.transform.localRotation = Quaternion.identity;
            SublimPics.Add(instance.GetComponent<PictureSubliminal>());
        }
    }
}
