/*
 * Plays a timed sequence of text lines through a TextSubliminal object. Lines come from a built-in
 * list of start times or from a pipe-separated text script. InitWithTextScript checks the text,
 * and both sources go through ParseScriptLinesAlt, which turns start times into back-to-back
 * slots, adds blank slots for the gaps and records the total length. StartSession or RestartScript
 * shows the first slot, then Update adds frame time and moves to the next slot once the current
 * one has run out. Parsing must run first, from Start, LoadHardCodedSession or InitWithTextScript,
 * or the session shows nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

/**
 * This is the presenter for a subliminal session. Place this script in a gameobject
 * and configure it within the editor.
 *
 * Placed in the SessionPlayer scene a gameobject with this class will automatically start and instace
 * it's text within the scene at runtime when StartOnAwake is set.
 *
 * This script also supports loading subliminal scripts. All non-empty lines in the script
 * must follow this format:
 *
 * Start time|How long it should stay on screen in seconds|The text to show
 */
public class HypnoScriptPresenter : MonoBehaviour
{
    /// <summary>
    /// Text script, one "start|stay|text" entry per line. When it is non-empty it replaces the
    /// built-in list in ParseScriptLines.
    /// </summary>
    [TextArea(3, 32)]
    public string newScriptLines;

    public TextSubliminal HypnoText;

    /// <summary>
    /// Parent that HypnoText is moved under in Start.
    /// </summary>
    public GameObject EffectRoot;

    public bool StartOnAwake = false;
    /// <summary>
    /// All times are kept as decimal, so sums and differences of values such as 3.5 and 1.5 come
    /// out exact. Gap checks against zero do not suffer float rounding.
    /// </summary>
    decimal timer = 0.0M;

    /// <summary>
    /// One slot of the played sequence. It lasts StayTime seconds, and empty text means a pause
    /// with nothing shown.
    /// </summary>
    private class ScriptLine {
        public decimal StayTime = 1.0M;
        public string LineText = "";

        public ScriptLine(decimal stayTime, string text) {
            this.StayTime = stayTime;
            this.LineText = text;
        }
    }

    /// <summary>
    /// Absolute timeline: start time, seconds on screen, text. It is used only when newScriptLines
    /// is empty.
    /// </summary>
    private ScriptLineAlt[] ScriptLines = new ScriptLineAlt[]
    {
        new ScriptLineAlt(0f   , 2.5f, "Ready for Mindless Trance!")

        /* Title */
        ,new ScriptLineAlt(3.5f, 1.5f, "Hello Subject")
        ,new ScriptLineAlt(6.3f, 3.0f, "Welcome to the Mind Melting Machine!")

        /* Hypno Phase 1 */
        ,new ScriptLineAlt(10.4f, 3.75f, "relax your body, relax your mind")
        ,new ScriptLineAlt(15.4f, 2.0f , "loose and comfortable")
        ,new ScriptLineAlt(18.5, 2.0 , "won't resist")
        ,new ScriptLineAlt(21.4, 1.7f , "you will obey")
        ,new ScriptLineAlt(23.8, 1.9f , "you are safe")

        /* Protocole */
        ,new ScriptLineAlt(26.3, 3.0, "here to be conditioned")
        ,new ScriptLineAlt(30.1, 2.4, "you desire to go deep!")
        ,new ScriptLineAlt(33.5, 3.2, "augmented state of mind")
        ,new ScriptLineAlt(38.0, 4.7, "you want this")
        ,new ScriptLineAlt(43.0, 5.0, "improving yourself")
        ,new ScriptLineAlt(49.5, 6.5, "the visuals relax your mind")
        ,new ScriptLineAlt(57.0, 2.0, "calm breathing")
        ,new ScriptLineAlt(59.0, 2.0, "letting go")

        /* Fact */
        ,new ScriptLineAlt(62.0  , 20.0,   "Fact")
        ,new ScriptLineAlt(83.4  , 3.0,    "your brain works this way")
        ,new ScriptLineAlt(87.0  , 5.0,    "keeping you safe and unharmed")

        /* Countdown */
        ,new ScriptLineAlt(118.0, 5.0, "expecting a countdown")
        ,new ScriptLineAlt(125f  , 1.5f, "10")
        ,new ScriptLineAlt(127.0, 2.0, "relaxing the mind")
        ,new ScriptLineAlt(130.0, 1.5, "9")
        ,new ScriptLineAlt(132.0, 2.0, "relaxing your body")
        ,new ScriptLineAlt(135.2, 1.5, "8")
        ,new ScriptLineAlt(137.0, 2.0, "feeling good")
        ,new ScriptLineAlt(139.6, 1.5, "7")
        ,new ScriptLineAlt(141.9, 2.0, "more relaxed")
        ,new ScriptLineAlt(144.6, 1.5, "6")
        ,new ScriptLineAlt(146.8, 3.0, "deeper trance on Zero")
        ,new ScriptLineAlt(150.8, 1.5, "5")
        ,new ScriptLineAlt(153.0, 2.5, "conscious mind letting go")
        ,new ScriptLineAlt(156.4, 1.5, "4")
        ,new ScriptLineAlt(158.5, 2.8, "subconscious mind opening up")
        ,new ScriptLineAlt(162.5, 1.5, "3")
        ,new ScriptLineAlt(164.5, 3.5, "getting ready")
        ,new ScriptLineAlt(169.1, 1.5, "2")
        ,new ScriptLineAlt(170.9, 2.8, "improved focus")
        ,new ScriptLineAlt(174.9, 1.5, "1")
        ,new ScriptLineAlt(176.9, 2.5, "Ready for Mindless Trance!")
        ,new ScriptLineAlt(180.5, 1.5, "0")
        ,new ScriptLineAlt(182.5, 1.5, "Dropping Deep!")
        ,new ScriptLineAlt(185.0, 1.5, "Deeper and deeper!")
        ,new ScriptLineAlt(187.5, 1.6, "mind is blank")
        ,new ScriptLineAlt(189.8, 1.5, "mind is void")
        ,new ScriptLineAlt(192.4, 1.5, "very good")
        ,new ScriptLineAlt(194.6, 2.6, "you feel mindless and obedient")
        ,new ScriptLineAlt(198.4, 2.9, "this feels so good")
        ,new ScriptLineAlt(202.6, 4.2, "reinforcing certain processes")

        /* Trigger */
        ,new ScriptLineAlt(208.1, 4.3, "your trigger phrase")
        ,new ScriptLineAlt(213.5, 5.2, "switching you into a trance state")
        ,new ScriptLineAlt(219.8, 4.1, "you will instantly let go")
        ,new ScriptLineAlt(224.5, 2.5, "no more noisy thinking")
        ,new ScriptLineAlt(227.0, 3.2, "opening up for commands")
        ,new ScriptLineAlt(231.7, 3.6, "Ready for Mindless Trance!")

        /* Safe Trance */
        ,new ScriptLineAlt(236.5, 10.5, "Only if trance is safe and trust is given")
        ,new ScriptLineAlt(248.1, 12.0, "Without safety and trust you won't trance")
        ,new ScriptLineAlt(261.2, 9.5, "With safety and trust you will go deeper")
        ,new ScriptLineAlt(271.9, 5.9, "Going deeper now")
        ,new ScriptLineAlt(279.0, 2.5, "Ready for Mindless Trance!")

        /* Trance Effect dynamic */
        ,new ScriptLineAlt(282.6, 3.6, "will have that effect when awake")
        ,new ScriptLineAlt(287.2, 3.8, "When already in trance ...")
        ,new ScriptLineAlt(291.5, 2.3, "Ready for Mindless Trance!")
        ,new ScriptLineAlt(294.4, 1.8, "... will deepen the trance")
        ,new ScriptLineAlt(296.6, 2.2, "more mindless")
        ,new ScriptLineAlt(299.4, 1.3, "more obedient")
        ,new ScriptLineAlt(301.2, 3.5, "more open to programming")
        ,new ScriptLineAlt(305.7, 1.9, "reading or hearing")
        ,new ScriptLineAlt(307.7, 1.8, "Ready for Mindless Trance!")
        ,new ScriptLineAlt(309.9, 3.3, "will make you go into trance")
        ,new ScriptLineAlt(313.4, 3.4, "and always deeper")
        ,new ScriptLineAlt(318.0, 5.6, "You know this to be true. your mind accepts and expects")
        ,new ScriptLineAlt(326.2, 1.5, "Ready for Mindless Trance!")
        ,new ScriptLineAlt(331.4, 1.5, "you are obedient")
        ,new ScriptLineAlt(333.4, 2.5, "you are open and accepting")
        ,new ScriptLineAlt(340.0, 2.5, "already doing by now")
        ,new ScriptLineAlt(346.0, 3.4, "open and accepting")
        ,new ScriptLineAlt(350.7, 1.5, "always")
        ,new ScriptLineAlt(356.0, 2.0, "consumed")
        ,new ScriptLineAlt(361.0, 2.3, "consciousnees shuts down")
        ,new ScriptLineAlt(363.5, 2.4, "subconsciousness opens up")
        ,new ScriptLineAlt(367.0, 3.0, "accepting")
        ,new ScriptLineAlt(371.5, 4.5, "your mind makes it happen")
        ,new ScriptLineAlt(377.5, 4.7, "You know this to be true. your mind accepts and expects")
        ,new ScriptLineAlt(383.3, 9.0, "You see the effects and become open and obedient")
        ,new ScriptLineAlt(393.3, 2.3, "even more obedient")
        ,new ScriptLineAlt(396.2, 3.1, "even more open\neven more accepting")
        ,new ScriptLineAlt(400.4, 3.5, "When the program starts you become ...")
        ,new ScriptLineAlt(404.1, 2.5, "Ready for Mindless Trance!")
        ,new ScriptLineAlt(407.6, 1.8, "it feels so good")
        ,new ScriptLineAlt(410.7, 2.9, "Becoming mindless calms you down")
        ,new ScriptLineAlt(414.0, 1.6, "it relaxes you")
        ,new ScriptLineAlt(416.9, 4.0, "no more stress of thinking")
        ,new ScriptLineAlt(421.4, 2.7, "free to let go")
        ,new ScriptLineAlt(425.2, 2.4, "you really like this")
        ,new ScriptLineAlt(428.2, 2.9, "calm, relaxed, free")
        ,new ScriptLineAlt(432.2, 2.4, "you like to be deep")
        ,new ScriptLineAlt(435.8, 1.5, "open")
        ,new ScriptLineAlt(438.0, 1.5, "obedient")
        ,new ScriptLineAlt(440.3, 1.5, "accepting")
        ,new ScriptLineAlt(448.2, 2.6, "trance makes you feel good")
        ,new ScriptLineAlt(452.1, 2.5, "you like being deep in trance")
        ,new ScriptLineAlt(455.1, 2.5, "you like to be open and obedient")
        ,new ScriptLineAlt(458.9, 1.8, "you like to feel good")
        ,new ScriptLineAlt(461.7, 1.5, "everyone does")
        ,new ScriptLineAlt(464.5, 2.1, "it feels good to go deeper")
        ,new ScriptLineAlt(467.8, 2.9, "it feels good to become mindless")
        ,new ScriptLineAlt(472.0, 2.6, "you like to be open and accepting")
        ,new ScriptLineAlt(475.8, 2.9, "you like to become so very obedient")
        ,new ScriptLineAlt(480.0, 2.1, "you like to be so open")
        ,new ScriptLineAlt(483.2, 2.8, "you like expecting and accepting")
        ,new ScriptLineAlt(492.8, 4.6, "You know this to be true. your mind accepts and expects")
    };

    /// <summary>
    /// The played sequence of slots. It stays empty until one of the parse paths has run.
    /// </summary>
    List<ScriptLine> parsedScriptLines = new List<ScriptLine>();

    int currentLineIndex = 0;
    ScriptLine currentLine;
    /// <summary>
    /// Set by StartSession and RestartScript. Update clears it once the last slot is reached.
    /// </summary>
    bool isRunning = false;

    /// <summary>
    /// End time of the last line, set only by a complete pass of ParseScriptLinesAlt. It is 0
    /// before parsing.
    /// </summary>
    decimal length = 0;
    decimal scriptLengh = 0;

    // Use this for initialization
    void Start()
    {
        if (HypnoText == null)
        {
            Debug.LogError("HypnoText not set to an valid object!");
            // Returning here also skips parsing and auto-start, so the presenter stays idle.
            return;
        }

        HypnoText.transform.SetParent(EffectRoot.transform);
        // With neither flag set, nothing is parsed here. A caller must call LoadHardCodedSession
        // or InitWithTextScript before starting.
        if (UseHardcodedSessionText || StartOnAwake)
        {
            ParseScriptLines();
        }
        if (StartOnAwake)
        {
            StartSession();
        }
    }

    //Get length of the Script
    public float getLength() {
        // Returns 0 until a script has been parsed.
        return (float)length;
    }

    /// <summary>
    /// Does not reset timer or currentLineIndex. Use RestartScript to play again from the start.
    /// </summary>
    public void StartSession()
    {
        if (HypnoText != null)
        {
            HypnoText.gameObject.SetActive(true);
        }
        isRunning = true;
        LoadScriptLine();
    }

    void ParseScriptLines() {
        // A failed text script leaves parsedScriptLines as it was, because InitWithTextScript
        // returns false before it parses anything.
        if (newScriptLines.Length == 0) {
            ParseScriptLinesAlt(ScriptLines);
        } else if (!InitWithTextScript(newScriptLines)) {
            Debug.LogError("newScriptLines is not a valid script!");
        }
    }
    /// <summary>
    /// Turns absolute lines into relative slots. For the built-in list, "Hello Subject" ends at 3.5
    /// + 1.5 = 5.0 and the next line starts at 6.3, so a 1.3 s blank slot goes between them.
    /// </summary>
    void ParseScriptLinesAlt(ScriptLineAlt[] scriptLines)
    {
        // Replaces the old sequence, so parsing twice never appends.
        parsedScriptLines = new List<ScriptLine>();
        // A leading blank entry is added only when the first line starts after 0. The list above
        // starts at 0, so it gets none; a script of blank lines gives no entries.
        if (scriptLines.Length > 0 && scriptLines[0].StartTime > 0.0M)
        {
            parsedScriptLines.Add(new ScriptLine(scriptLines[0].StartTime, ""));
        }
        for (int i = 0; i < scriptLines.Length; i++)
        {
            parsedScriptLines.Add(new ScriptLine(scriptLines[i].StayTime, scriptLines[i].LineText));
            if (i + 1 < scriptLines.Length)
            {
                // Gap from the end of this line to the start of the next. At 57.0 + 2.0 = 59.0
                // against a start of 59.0 it is zero, and no blank is added.
                decimal timeBetweenLines = scriptLines[i + 1].StartTime - (scriptLines[i].StartTime + scriptLines[i].StayTime);
                if (timeBetweenLines < 0.0M)
                {
                    // ERROR overlapping lines!
                    return;
                }
                else if (timeBetweenLines > 0.0M)
                {
                    parsedScriptLines.Add(new ScriptLine(timeBetweenLines, ""));
                }
                // else: perfect timing, lines follow directly!
            }
        }
        // Total length is the end of the last line, 0 without lines. For the built-in list that is
        // 492.8 + 4.6 = 497.4 s.
        length = scriptLines.Length == 0 ? 0 : scriptLines[scriptLines.Length - 1].StartTime + scriptLines[scriptLines.Length - 1].StayTime;
    }

    /// <summary>
    /// Blank slots only become currentLine, so Update waits out their StayTime without touching
    /// HypnoText.
    /// </summary>
    void LoadScriptLine()
    {
        if (parsedScriptLines == null || parsedScriptLines.Count == 0 || currentLineIndex >= parsedScriptLines.Count)
        {
            // On an out-of-range index, currentLine keeps its previous value.
            return;
        }

        currentLine = parsedScriptLines[currentLineIndex];
        if (currentLine.LineText.Length > 0)
        {
            SetupTextLine(currentLine);
        }
    }

    /// <summary>
    /// Rewinds to the first slot and plays again, whether or not the session had finished.
    /// </summary>
    public void RestartScript()
    {
        if (HypnoText != null)
        {
            HypnoText.gameObject.SetActive(true);
        }
        timer = 0.0M;
        currentLineIndex = 0;
        isRunning = true;
        LoadScriptLine();
    }
    // Update is called once per frame
    void Update()
    {
        // With an empty list, Count - 1 is -1, so this stops at once. With one slot it stops right
        // after that slot is shown. The last slot's text is shown by LoadScriptLine, but its own
        // duration is never waited out here.
        if (currentLineIndex >= parsedScriptLines.Count-1)
        {
            isRunning = false;
        }
        if (!isRunning)
            return;

        // Overshoot is carried over. If a 2.5 s slot ends on a frame where timer reaches 2.52, the
        // next slot starts with 0.02 already counted.
        timer += (decimal)Time.deltaTime;
        if (timer > currentLine.StayTime)
        {
            timer -= currentLine.StayTime;
            currentLineIndex++;
            LoadScriptLine();
        }
    }

    private void SetupTextLine(ScriptLine line)
    {
        HypnoText.SetText(line.LineText);
        // Slot too short for both fades: the text is shown for the whole slot with no fades. For
        // example, a 1.5 s line with fades of 1 s each would give -0.5, so it appears for 1.5 s at
        // once.
        if (line.StayTime - (decimal)HypnoText.FadeInTime - (decimal)HypnoText.FadeOutTime <= 0.0M)
        {
            HypnoText.Appear(0.0f, (float)line.StayTime, 0.0f);
        }
        else
        {
            HypnoText.StayTime = (float)(line.StayTime - (decimal)HypnoText.FadeInTime - (decimal)HypnoText.FadeOutTime);
            HypnoText.Appear();
        }
    }

    /// <summary>
    /// Returns false and leaves the current sequence untouched if any non-blank line is malformed.
    /// On success it replaces the sequence and length.
    /// </summary>
    public bool InitWithTextScript(string text)
    {
        // Accepts Windows, old Mac and Unix line endings, even mixed.
        string[] lines = Regex.Split(text, "\r\n|\r|\n");

        List<ScriptLineAlt> scriptLines = new List<ScriptLineAlt>();

        decimal lastStart = 0.0M;
        decimal lastStay = 0.0M;

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            // Only truly empty lines are skipped. A line of spaces has no '|', so it fails the
            // three-field check below.
            if (!String.IsNullOrEmpty(line))
            {
                // Exactly three fields are required, so the shown text cannot contain '|'.
                string[] lineElements = line.Split('|');

                if (lineElements.Length != 3)
                {
                    return false;
                }
                // Computed before TryParse overwrites lastStart and lastStay, so it holds the
                // previous line's end time.
                decimal nextStart = lastStart + lastStay;
                // AllowDecimalPoint with invariant culture accepts "3.5" but rejects "-1", "1,5"
                // and "1e2". A value with spaces inside the field is also rejected, because Trim
                // removes only outer whitespace.
                bool startParserSuccess = decimal.TryParse(lineElements[0].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out lastStart);
                bool stayParserSuccess = decimal.TryParse(lineElements[1].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out lastStay);

                // An empty char array makes TrimStart remove leading whitespace. Trailing spaces
                // are kept.
                string lineText = lineElements[2].TrimStart(new char[] { });

                if (!startParserSuccess)
                {
                    return false;
                }
                if (!stayParserSuccess)
                {
                    return false;
                }
                // Rejects overlaps and out-of-order lines. After "0|2.5|Hi", a line starting at 2
                // fails, because 0 + 2.5 > 2. A line starting at 2.5 or later passes.
                if (nextStart > lastStart)
                {
                    return false;
                }
                // Text made only of spaces is empty after TrimStart and is rejected.
                if (String.IsNullOrEmpty(lineText))
                {
                    return false;
                }
                scriptLines.Add(new ScriptLineAlt(lastStart, lastStay, lineText));
            }
        }
        // Runs only when every line passed, so a bad script never leaves half a sequence behind.
        ParseScriptLinesAlt(scriptLines.ToArray());
        return true;
    }

    /// <summary>
    /// When set, Start parses the script without playing it. StartSession must then be called to
    /// begin.
    /// </summary>
    public bool UseHardcodedSessionText = false;

    /// <summary>
    /// Makes the same choice as Start: newScriptLines when non-empty, otherwise the built-in list.
    /// </summary>
    public void LoadHardCodedSession() {
        ParseScriptLines();
    }
}
