/*
 * Shows a fixed list of text lines, one after another, through a TextSubliminal. Each entry holds
 * how long its slot lasts and the text to show. Entries with empty text act as pauses. Start shows
 * the first entry. Update then adds up frame time and moves to the next entry whenever the current
 * slot has run out, until it reaches the last entry.
 */
using UnityEngine;

public class HypnoScriptManagerRetro1 : MonoBehaviour {

    public TextSubliminal HypnoText;

    /// <summary>
    /// Seconds spent in the current slot. Time over the slot length is carried into the next slot,
    /// not dropped.
    /// </summary>
    float timer = 0.0f;

    /// <summary>
    /// StayTime is the full slot in seconds, fades included. It is also the time before the next
    /// entry is loaded.
    /// </summary>
    private class ScriptLine {
        public float StayTime = 1f;
        public string LineText = "";

        public ScriptLine(float stayTime, string text) {
            this.StayTime = stayTime;
            this.LineText = text;
        }
    }

    /// <summary>
    /// The list is played in order. Its first entry is a 5 s blank before "Hello" appears.
    /// </summary>
    ScriptLine[] ScriptLines = new ScriptLine[]
    {
         new ScriptLine(5f, "")
        ,new ScriptLine(2f, "Hello")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(2f, "Breathe")
        ,new ScriptLine(1f, "and")
        ,new ScriptLine(2f, "Relax")
        ,new ScriptLine(2f, "")
        ,new ScriptLine(3f, "Breathe and Relax")
        ,new ScriptLine(2f, "")
        ,new ScriptLine(2f, "Breathe")
        ,new ScriptLine(1f, "and")
        ,new ScriptLine(2f, "Relax")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(2f, "Your Mind")
        ,new ScriptLine(2f, "becomes Quiet")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(2f, "no thoughts")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(2f, "no worries")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(2f, "just silent")
        ,new ScriptLine(1f, "")
        ,new ScriptLine(2f, "and calm")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(5f, "Feels so Good")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(3f, "feeling Deep")
        ,new ScriptLine(2f, "")
        ,new ScriptLine(3f, "Deeper!")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(3f, "so Good")
        ,new ScriptLine(2f, "to obey")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(2f, "mindless")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(3f, "Deeper!")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(5f, "free")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(3f, "Deeper!")
        ,new ScriptLine(3f, "Relax!")
        ,new ScriptLine(3f, "Obey!")
        ,new ScriptLine(3f, "")
        ,new ScriptLine(2f, "Deeper!")
        ,new ScriptLine(2f, "Relax!")
        ,new ScriptLine(2f, "Obey!")
        ,new ScriptLine(2f, "")
        ,new ScriptLine(1f, "Deeper!")
        ,new ScriptLine(1f, "Relax!")
        ,new ScriptLine(1f, "Obey!")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(3f, "Feels so Good")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(2f, "That's right")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(5f, "Deeper!")
        ,new ScriptLine(5f, "Relax!")
        ,new ScriptLine(5f, "Obey!")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(3f, "You Want")
        ,new ScriptLine(3f, "to give feedback")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(3f, "You Need")
        ,new ScriptLine(3f, "to give feedback")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(3f, "Feels so Good")
        ,new ScriptLine(3f, "to give feedback")
        ,new ScriptLine(1.5f, "to obey")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(2f, "contact")
        ,new ScriptLine(5f, "HypnoticSwitch")
        ,new ScriptLine(3f, "to give feedback")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(5f, "Feels so Good")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(3f, "You'll feel")
        ,new ScriptLine(3f, "even better")
        ,new ScriptLine(3f, "and refreshed")
        ,new ScriptLine(3f, "after woken")
        ,new ScriptLine(1f, "")
        ,new ScriptLine(3f, "on 5")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(4f, "1")
        ,new ScriptLine(3f, "light tingling")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(4f, "2")
        ,new ScriptLine(3f, "mind waking")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(4f, "3")
        ,new ScriptLine(3f, "slowly returning")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(4f, "4")
        ,new ScriptLine(3f, "becoming conscious")
        ,new ScriptLine(5f, "")
        ,new ScriptLine(4f, "5")
        ,new ScriptLine(5f, "Wide Awake!")
        ,new ScriptLine(2f, "")
        ,new ScriptLine(10f, "How do you feel?")
    };

    /// <summary>
    /// Index into ScriptLines. It only grows, and Update stops it at the last entry.
    /// </summary>
    int currentLineIndex = 0;
    /// <summary>
    /// Cached entry whose StayTime Update measures against.
    /// </summary>
    ScriptLine currentLine;

    // Use this for initialization
    void Start()
    {
        if (HypnoText == null)
        {
            Debug.LogError("HypnoText not set to an valid object!");
        }
        // Loads entry 0 at once, so the first slot's time counts from the first frame.
        LoadScriptLine();
    }

    void LoadScriptLine() {
        currentLine = ScriptLines[currentLineIndex];
        SetupTextLine(currentLine);
    }

    // Update is called once per frame
    void Update()
    {
        // Once the last entry is loaded, the timer stops and the index never runs past the array.
        if (currentLineIndex >= ScriptLines.Length-1)
        {
            return;
        }
        timer += Time.deltaTime;
        // Subtracting StayTime keeps any frame overshoot, so over a long script the real runtime
        // stays at the sum of StayTimes.
        if (timer > currentLine.StayTime)
        {
            timer -= currentLine.StayTime;
            // Advances by one entry per frame at most. A frame longer than two short slots still
            // moves on by only one, and the remainder stays in timer.
            currentLineIndex++;
            LoadScriptLine();
        }
    }

    private void SetupTextLine(ScriptLine line)
    {
        // Fades are taken out of the slot, so the fade in, hold and fade out add up to the slot
        // length. For example, a 2 s line with fades of 0.5 s each holds for 1 s.
        HypnoText.StayTime = line.StayTime - HypnoText.FadeInTime - HypnoText.FadeOutTime;
        // Blank entries also go through here. The empty text is set and Appear is still called.
        HypnoText.SetText(line.LineText);
        HypnoText.Appear();
    }
}
