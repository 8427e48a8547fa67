/*
 * Shows short-lived text phrases at random spots in front of the main camera on a repeating timer,
 * reusing a pool of TextSubliminal objects that are parented to the camera. Start fills the pool
 * and arms the countdown. Each time Update sees the countdown pass zero, it configures the next
 * pooled object in round-robin order and calls Appear on it. SetSubliminalSettings copies timing,
 * opacity and scale values, then grows the pool so that no object is reused while it may still be
 * showing. SetupWithNewSublims replaces the phrase list used from then on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;


public class TextSubliminalsManager : MonoBehaviour {

    /// <summary>
    /// Pool of display objects. SpawnSublimanalTexts only ever appends to it, and ShowNextSublim
    /// cycles through its first SublimTextsToSpawn entries.
    /// </summary>
    public List<TextSubliminal> SublimTexts;

    public GameObject SublimTextPrefab;
    /// <summary>
    /// Spawn ranges are local to the main camera, because each pooled object is parented to it, so
    /// Z is the distance in front of the view.
    /// </summary>
    public float spawnPosMinX = -2.0f;
    public float spawnPosMaxX = 2.0f;
    public float spawnPosMinY = -2.0f;
    public float spawnPosMaxY = 2.0f;

    public float spawnPosMinZ = 5.0f;
    public float spawnPosMaxZ = 7.0f;

    public string[] subliminals = { "Work harder", "Get things done", "Get rid of debt", "Save money", "Pay bills timely", "Be happy" };


    public float Interval = 1.0f;
    /// <summary>
    /// Target pool size, which is also where currentSublimIndex wraps back to zero.
    /// CheckAndIncreasePoolSize may raise it but never lowers it.
    /// </summary>
    public int SublimTextsToSpawn = 1;


    public float FadeInTime = 0.4f;
    public float FadeOutTime = 0.4f;

    public float StayTime = 0.1337f;
    /// <summary>
    /// StayTimeMin and StayTimeMax are only used when StayTimeMin is above zero, so the -1 defaults
    /// mean the fixed StayTime applies.
    /// </summary>
    public float StayTimeMin = -1;
    public float StayTimeMax = -1;

    public float MaxAlpha = 0.3f;

    public float minScale = 1.0f;
    public float maxScale = 1.0f;

    public int DebugIndex = 0;
    /// <summary>
    /// Setting this, for example from the inspector, shows one phrase on the next frame without
    /// waiting for the timer, then clears itself.
    /// </summary>
    public bool DebugTrigger = false;

    private int currentSublimIndex;

    /// <summary>
    /// Seconds left until the next phrase is shown.
    /// </summary>
    private float countDown;

    // Use this for initialization
    private void Start() {

        SpawnSublimanalTexts();
        countDown = Interval;
    }

    // Update is called once per frame
    private void Update() {
        countDown -= Time.deltaTime;

        //Trigger the next subliminal
        if (countDown < 0) {
            // Adding Interval instead of resetting to it carries the overshoot forward, so the
            // average rate holds: a countdown of -0.02 with Interval 1 becomes 0.98.
            countDown += Interval;
            ShowNextSublim();
        } else {
            if (DebugTrigger) {
                DebugTrigger = false;
                // The pool is checked before the out-of-turn show, so the extra phrase does not
                // take an object that is still fading.
                CheckAndIncreasePoolSize();
                ShowNextSublim();
            }
        }
    }

    private void CheckAndIncreasePoolSize() {
        //calculate if the timing is correct
        float MaxTimeNeeded = FadeInTime + FadeOutTime + Mathf.Max(StayTimeMax, StayTime);
        // Number of phrases that can be on screen at once. With fades of 0.4 + 0.4, a stay of
        // 0.1337 and Interval 0.5, this is 1.8674, and the next line needs (int)2.8674 = 3
        // objects. With Interval 1 the result is 1.
        float NeededSubtexts = (MaxTimeNeeded / Interval);

        if ((int)(NeededSubtexts + 1) > SublimTextsToSpawn) {
            //We need more subtexts, increase
            SublimTextsToSpawn = (int)(NeededSubtexts + 1);
            // Spawning only adds the objects missing between the current count and the new target.
            SpawnSublimanalTexts();
        }
    }

    // should be a newline seperated string of subliminals
    public void SetupWithNewSublims(string newlineSeperatedSubliminals) {
        // Each non-empty line becomes one phrase; "\r" from Windows line endings ends a line too.
        subliminals = newlineSeperatedSubliminals.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    //should be an instance of Session.SubliminalSettings
    public void SetSubliminalSettings(Session.SubliminalSettings settings) {
        FadeInTime = settings.FadeInTime;
        FadeOutTime = settings.FadeOutTime;
        StayTimeMin = settings.StayMin;
        StayTimeMax = settings.StayMax;
        MaxAlpha = settings.MaxOpacity;
        Interval = settings.Interval;
        minScale = settings.ScaleMin;
        maxScale = settings.ScaleMax;

        // Run after the copy, because a longer stay or fade, or a shorter Interval, can need more
        // pooled objects.
        CheckAndIncreasePoolSize();
    }

    private void ShowNextSublim() {
        // Guards against an empty pool. Start normally fills it before Update runs.
        if (SublimTexts.Count <= 0) return;

        //position it randomly
        SublimTexts[currentSublimIndex].transform.localPosition = new Vector3(
            Random.Range(spawnPosMinX, spawnPosMaxX),
            Random.Range(spawnPosMinY, spawnPosMaxY),
            Random.Range(spawnPosMinZ, spawnPosMaxZ));

        //set a text
        SublimTexts[currentSublimIndex].SetText(subliminals[Random.Range(0, subliminals.Length)]);

        // With a VR device, half the phrases go to a single eye's layer, picked with equal odds.
        // Otherwise the object uses layer 0, which is visible to both eyes.
        if (XRDevice.isPresent && Random.value < 0.5) {
            SublimTexts[currentSublimIndex].gameObject.layer = Random.value < 0.5
                ? LayerMask.NameToLayer("LeftEye")
                : LayerMask.NameToLayer("RightEye");
        } else {
            SublimTexts[currentSublimIndex].gameObject.layer = 0;
        }


        // The random stay is drawn per phrase from [StayTimeMin, StayTimeMax]. Otherwise the fixed
        // StayTime is used.
        float stayTime = StayTime;
        if (StayTimeMin > 0)
            stayTime = Random.Range(StayTimeMin, StayTimeMax);
        SublimTexts[currentSublimIndex].FadeInTime = FadeInTime;
        SublimTexts[currentSublimIndex].FadeOutTime = FadeOutTime;
        SublimTexts[currentSublimIndex].MaxAlpha = MaxAlpha;
        SublimTexts[currentSublimIndex].StayTime = stayTime;

        SublimTexts[currentSublimIndex].minScale = minScale;
        SublimTexts[currentSublimIndex].maxScale = maxScale;

        //trigger appearance
        SublimTexts[currentSublimIndex].Appear();

        // Round-robin reuse: with a pool of 3 the indices run 0, 1, 2, 0, and so on.
        currentSublimIndex++;
        if (currentSublimIndex >= SublimTextsToSpawn)
            currentSublimIndex = 0;
    }

    /// <summary>
    /// Adds objects from the current count up to SublimTextsToSpawn and creates the list on first
    /// use, so calling it again after the target grows is cheap.
    /// </summary>
    private void SpawnSublimanalTexts() {
        if (SublimTexts == null)
            SublimTexts = new List<TextSubliminal>(SublimTextsToSpawn);

        for (int i = SublimTexts.Count; i < SublimTextsToSpawn; i++) {
            var newSubTex = TorradorSceneManager.GetInstance().InstantiateSceneObject(SublimTextPrefab,
                Vector3.zero, Quaternion.identity);
            newSubTex.transform.SetParent(Camera.main.transform);
            // Only a starting spot. ShowNextSublim sets a fresh random position before every
            // appearance. The integer Range here gives -2 to 1.
            newSubTex.transform.localPosition = new Vector3(Random.Range(-2, 2), Random.Range(-2, 2), 6);
            newSubTex.transform.localRotation = Quaternion.identity;



            SublimTexts.Add(newSubTex.GetComponent<TextSubliminal>());
        }
    }
}
