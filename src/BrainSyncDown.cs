using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

/// <summary>
/// This Script manages the whole sequence of brainsyncdown, including sound and light
/// Will only be initalized once the session manager is ready.
/// </summary>
public class BrainSyncDown : MonoBehaviour
{
    public bool doAutostartDemo;

    public float StartingFrequency;
    
    public float TargetFrequency;
    public float TimeToReachTarget;

    public float oscillationTime;
    public float oscillationRange;

    public float WakeUpTime;
    

    [SerializeField]
    private Sinus binauralEmitter;
    [SerializeField]
    private BlinkManager blinker;

    private double currentFrequency;
    private double currentBaseFrequency;
    private float timer;

    [SerializeField]
    private bool useBinauralBeats;

    [SerializeField]
    private bool useSlowStrobe;

    [SerializeField]
    private bool useIsochronicMode;

    private bool hasStarted;
    private float isochronicTimer;

    [System.Serializable]
    class SequenceStage
    {
        public float Intensity;
        public float TargetFrequency;

        public float LengthInSeconds;
        public float TimeToReachTarget;
        public float oscillationTime;
        public float oscillationRange;
        public float BaseFrequency = -1f;

    }

    [SerializeField]
    private List<SequenceStage> BrainSyncSequence;

    private int currentSequenceStageIndex;
    private float currentIntensity;

    public float TargetIntensity = 1 ;
    /// <summary>
    /// Negative means no session length, which builds an endless sequence until SetSessionTime sets
    /// one.
    /// </summary>
    private float sessionTime = -1;
    [SerializeField]
    private float BaseFrequency = -1f;

    private float customLength;

    /// <summary>
    /// Initializes binaural emitter frequncy, autostart code and wakeup state.
    /// </summary>
    void Start ()
    {
        // The autostart demo always turns on strobe and binaural beats.
        useSlowStrobe = useSlowStrobe || doAutostartDemo;
        useBinauralBeats = useBinauralBeats || doAutostartDemo;

        // A negative base frequency means the emitter's own value is used.
        if(BaseFrequency < 0 && binauralEmitter != null)
        {
            BaseFrequency = (float)binauralEmitter.BaseFrequency;
        }

        if(doAutostartDemo)
        {
            StartNow();
        } else
        {
            OnWakeUpComplete();
        }

    }

    /// <summary>
    /// Autostart method to fill some parameters for the sequence.
    /// Will calculate the brain sync sequence and settings depending on bring down time and wakeuptime.
    /// </summary>
    private void CreateSequenceFromLegacyParameters()
    {
        float firstPlateauTime = 1;
        float wakeUpPlateauTime = 1;

        SequenceStage stage_FirstPlateau = new SequenceStage();

        stage_FirstPlateau.oscillationTime = -1;
        stage_FirstPlateau.Intensity = TargetIntensity;
        stage_FirstPlateau.LengthInSeconds = firstPlateauTime;
        stage_FirstPlateau.TargetFrequency = StartingFrequency;
        stage_FirstPlateau.TimeToReachTarget = 0.1f;
        stage_FirstPlateau.BaseFrequency = BaseFrequency;

        SequenceStage stage_BringDown = new SequenceStage();
        stage_BringDown.oscillationTime = oscillationTime;
        stage_BringDown.Intensity = TargetIntensity;
        // The bring-down gets what is left after both 1 second plateaus and the wake-up; e.g. a
        // 600 second session with 60 seconds wake-up gives 538 seconds.
        stage_BringDown.LengthInSeconds = sessionTime - firstPlateauTime - WakeUpTime - wakeUpPlateauTime;
        stage_BringDown.TargetFrequency = TargetFrequency;
        stage_BringDown.oscillationRange = oscillationRange;
        stage_BringDown.TimeToReachTarget = TimeToReachTarget;
        stage_BringDown.BaseFrequency = BaseFrequency;

        SequenceStage stage_WakeUpPhase = new SequenceStage();
        stage_WakeUpPhase.oscillationTime = -1;
        stage_WakeUpPhase.Intensity = TargetIntensity;
        stage_WakeUpPhase.LengthInSeconds = WakeUpTime;
        stage_WakeUpPhase.TargetFrequency = StartingFrequency;
        stage_WakeUpPhase.TimeToReachTarget = WakeUpTime;
        stage_WakeUpPhase.BaseFrequency = BaseFrequency;

        SequenceStage stage_WakeUpPlateau = new SequenceStage();
        stage_WakeUpPlateau.oscillationTime = -1;
        stage_WakeUpPlateau.Intensity = 0;
        stage_WakeUpPlateau.LengthInSeconds = wakeUpPlateauTime;
        stage_WakeUpPlateau.TargetFrequency = StartingFrequency;
        stage_WakeUpPlateau.TimeToReachTarget = wakeUpPlateauTime;
        stage_WakeUpPlateau.BaseFrequency = BaseFrequency;

        // With no session length only the plateau and bring-down are used, and the bring-down
        // length comes out negative, so it never ends.
        bool isInfiniteModeActive = sessionTime < 0;

        BrainSyncSequence = new List<SequenceStage>();
        BrainSyncSequence.Add(stage_FirstPlateau);
        BrainSyncSequence.Add(stage_BringDown);

        if(isInfiniteModeActive)
        {
            return;
        }

        BrainSyncSequence.Add(stage_WakeUpPhase);
        BrainSyncSequence.Add(stage_WakeUpPlateau);
    }

    /// <summary>
    /// Starts brainsyncdown without checking any settings.
    /// </summary>
    public void StartNow()
    {
        binauralEmitter.gameObject.SetActive(useBinauralBeats || useIsochronicMode);
        binauralEmitter.useIsochronics = useIsochronicMode;
        blinker.gameObject.SetActive(useSlowStrobe);

        blinker.SetTurnedOn(useSlowStrobe);
        
        // A sequence set in the inspector takes priority; legacy parameters only fill an empty
        // one.
        if (BrainSyncSequence == null || BrainSyncSequence.Count == 0)
        {
            CreateSequenceFromLegacyParameters();
        }

        currentSequenceStageIndex = 0;
        // Frequency starts at stage 0's target, so its ramp only changes intensity, which always
        // rises from 0.
        currentFrequency = BrainSyncSequence[0].TargetFrequency;
        currentBaseFrequency = BrainSyncSequence[0].BaseFrequency;
        currentIntensity = 0;

        StartStage(0);

        hasStarted = true;
    }

    /// <summary>
    /// Starts next intensity step, jumps to next stages automaticly.
    /// </summary>
    /// <param name="i"></param>
    private void StartStage(int i)
    {
        currentSequenceStageIndex = i;
        SequenceStage stage = BrainSyncSequence[currentSequenceStageIndex];

        timer = 0;

        // All three tweens share the ramp time, but only the frequency tween drives progression. A
        // stage lasts at least TimeToReachTarget even if LengthInSeconds is shorter.
        DOTween.Init();
        DOTween.To(() => { return currentIntensity; },
            x => { currentIntensity = x; }, 
            stage.Intensity, stage.TimeToReachTarget);

        DOTween.To(() => { return currentBaseFrequency; },
        x => { currentBaseFrequency = x; },
            stage.BaseFrequency, stage.TimeToReachTarget);

        DOTween.To(() => { return currentFrequency; },
            x => { currentFrequency = x; }, 
            stage.TargetFrequency, stage.TimeToReachTarget).
            OnComplete(OnReachedTargetFrequency);

        // The timer adds up scheduled tween time in the stage, not elapsed time; each tween adds
        // its duration when it starts.
        timer += stage.TimeToReachTarget;
    }

    /// <summary>
    /// After reacing the target(oscillation) frequency, start oscillation or skip to next sequence stage.
    /// </summary>
    private void OnReachedTargetFrequency()
    {
        SequenceStage stage = BrainSyncSequence[currentSequenceStageIndex];

        bool isInfiniteOscillationMode = (stage.LengthInSeconds < 0);
        bool isOscillating = stage.oscillationTime > 0;

        // An endless stage without oscillation holds its target; nothing more is scheduled, so it
        // never finishes.
        if (isInfiniteOscillationMode && !isOscillating)
        {
            return;
        }

        // && binds before ||: endless stages always oscillate, finite ones only while a full
        // oscillation still fits.
        if (isInfiniteOscillationMode || isOscillating && timer < stage.LengthInSeconds - stage.oscillationTime)
        {
            // The first half swing goes down; e.g. target 8 with range 2 goes to 7.
            float tmpFrequency = stage.TargetFrequency - stage.oscillationRange / 2;

            timer += stage.oscillationTime / 2;
            DOTween.To(() => { return currentFrequency; },
                x => { currentFrequency = x; }, tmpFrequency, stage.oscillationTime / 2).
                OnComplete(OnOscillationPeak);
        }
        else
        {
            float tmpFrequency = stage.TargetFrequency;

            // The rest of the stage is a tween to the same value, used as a timed wait.
            float remaining = stage.LengthInSeconds - timer;
            if (remaining > 0)
            {
                timer += remaining;
                DOTween.To(() => { return currentFrequency; },
                    x => { currentFrequency = x; }, tmpFrequency, remaining).
                    OnComplete(OnStageCompleted);
            }
            else
            {
                OnStageCompleted();
            }
        }
    }

    /// <summary>
    /// performs a half oscillation cycle during the wait cycles. 
    /// </summary>
    private void OnOscillationPeak()
    {
        SequenceStage stage = BrainSyncSequence[currentSequenceStageIndex];

        // Swinging goes on while one more full swing plus the half return fits; e.g. length 100
        // and oscillation 10 continue while the timer is below 85.
        if (stage.LengthInSeconds < 0 || timer < stage.LengthInSeconds - 1.5f * stage.oscillationTime)
        {
            float tmpFrequency;

            // From peak to opposite peak takes a whole oscillationTime; from target to a peak
            // takes half.
            if (currentFrequency > stage.TargetFrequency)
            {
                tmpFrequency = stage.TargetFrequency - stage.oscillationRange / 2;
            }
            else
            {
                tmpFrequency = stage.TargetFrequency + stage.oscillationRange / 2;
            }

            timer += stage.oscillationTime;
            DOTween.To(() => { return currentFrequency; },
                x => { currentFrequency = x; }, tmpFrequency, stage.oscillationTime).
                OnComplete(OnOscillationPeak);
        }
        else
        {
            float tmpFrequency = stage.TargetFrequency;
            timer += stage.oscillationTime / 2;
            // After the return to target, OnReachedTargetFrequency decides whether to oscillate
            // again or finish the stage.
            DOTween.To(() => { return currentFrequency; },
                x => { currentFrequency = x; }, tmpFrequency, stage.oscillationTime / 2).
                OnComplete(OnReachedTargetFrequency);
        }
    }

    /// <summary>
    /// Goes to teh next sequence stage.
    /// </summary>
    private void OnStageCompleted()
    {
        currentSequenceStageIndex++;
        
        // After the last stage nothing more is scheduled, so all values stay where the last tweens
        // left them.
        if(currentSequenceStageIndex < BrainSyncSequence.Count)
        {
            StartStage(currentSequenceStageIndex);
        }
    }

    /// <summary>
    /// Wake up settings, empty right now.
    /// </summary>
    private void OnWakeUpComplete()
    {
    }

    /// <summary>
    /// Sets brightness and binaural frqeuncy depending on the current frequency (and base frequency).
    /// </summary>
    private void Update()
    {
        if(!hasStarted)
        {
            return;
        }

        // Values are pushed every frame, so tween progress reaches the emitter and blinker without
        // callbacks.
        binauralEmitter.BinauralFrequency = currentFrequency;
        binauralEmitter.Intensity = currentIntensity;
        binauralEmitter.BaseFrequency = currentBaseFrequency;

        // Blinkmanager uses the strobe frequency. Relative to it
        // this frequency is the double of the binaural frequency.
        // Therefore we calculate the strobe frequency double the binaural frequency.
        blinker.Frequency = currentFrequency * 2;
        blinker.Intensity = currentIntensity;
    }

    /// <summary>
    /// Starts a default session except for sesion time, wakeup, intensity and binaural frqeuncy.
    /// Gets used for hardcoded sessions.
    /// </summary>
    public void HardcodedSessionStartNow()
    {
        OverrideFromSettings();

        binauralEmitter.gameObject.SetActive(useBinauralBeats);
        blinker.SetTurnedOn(useSlowStrobe);

        StartNow();
    }

    /// <summary>
    /// Sets up the brain sync sequnece with bring down time and wakeuptime
    /// </summary>
    public void InitFromFileSettings(Session.MindSyncSettings mindSyncSettings)
    {
        //Idealy override these parameters which correcpond to the settings
        useBinauralBeats = mindSyncSettings.UseBinauralBeats;
        useSlowStrobe = mindSyncSettings.UseSlowStrobe;
        useIsochronicMode = mindSyncSettings.UseIsochronicTones;

        OverrideFromSettings();

        StartingFrequency = mindSyncSettings.WakeFrequency;

        TargetFrequency = mindSyncSettings.TranceFrequency;
        TimeToReachTarget = mindSyncSettings.BringDownTime;

        if (mindSyncSettings.ShouldOscillateInTrance)
        {
            oscillationRange = mindSyncSettings.OscillationFrequencyRange;
            // Oscillation time is at least 1 second.
            oscillationTime = Mathf.Max(1, mindSyncSettings.OscillationTime);
        }
        else
        {
            oscillationRange = 0;
            // A negative oscillation time marks the stage as not oscillating.
            oscillationTime = -60;
        }

        WakeUpTime = mindSyncSettings.WakeUpTime;

        BaseFrequency = mindSyncSettings.BinauralBaseFrequency;
        binauralEmitter.BaseFrequency = mindSyncSettings.BinauralBaseFrequency;

        customLength = mindSyncSettings.CustomLength;
    }

    /// <summary>
    /// Override some settings like useslowstrobe and binaural beats
    /// </summary>
    private void OverrideFromSettings()
    {
        // A missing pref counts as 1, so settings can only turn effects off, never on. Isochronic
        // tones follow the sound pref too.
        useSlowStrobe =  useSlowStrobe && (PlayerPrefs.GetInt(SettingsUiManager.brainSyncVfxPrefString, 1) > 0);
        useBinauralBeats =  useBinauralBeats && (PlayerPrefs.GetInt(SettingsUiManager.brainSyncSfxPrefString, 1) > 0);
        useIsochronicMode = useIsochronicMode && (PlayerPrefs.GetInt(SettingsUiManager.brainSyncSfxPrefString, 1) > 0);
    }
    
    // Used for Settings via Filename
    public void SetSessionTime(float sessionTime)
    {
        this.sessionTime = sessionTime;
    }

    /// <summary>
    /// Gets the custom length in seconds.
    /// </summary>
    /// <returns>A float value in seconds.</returns>
    public float GetCustomLength()
    {
        // Values below 1 second count as unset and give 600 seconds.
        if (customLength < 1)
        {
            return 600; 
        }
        return customLength;
    }
}
