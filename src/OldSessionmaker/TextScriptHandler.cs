/*
 * Validates a timed text script typed into a TextMeshPro input field and reports either the
 * script's total length or the first error. Each non-empty line must read start | stay | text,
 * with start and stay as invariant-culture numbers, and no line may start before the previous one
 * ends. OnInputValueChanged, OnEndEdit, OnDeselect and SetText all rerun ParseTextScript, which
 * rewrites both labels on every run. The length from the last successful parse is kept in
 * lastLength, so that with the toggle on, pressing Enter can prefill the next line's start time.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Sessionmaker;
using TorradorSessionMaker;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



namespace OldSessionmaker
{
    public class TextScriptHandler : MonoBehaviour
    {
        [SerializeField] TMP_InputField ScriptingInput;
        [SerializeField] TextMeshProUGUI LengthInfo;
        [SerializeField] TextMeshProUGUI ErrorMessage;
        [SerializeField] Toggle AutoAddSecondsToggle;
        public string textLengthEmpty = "Text is empty, feature is unused.";
        public string textLengthError = "Text cannot be parsed.";
        /// <summary>
        /// Total length from the last parse that passed; a failed parse leaves the earlier value in
        /// place.
        /// </summary>
        private double lastLength = 0;
        bool gotoLastCaretPosition = false;
        int unchangedCaretPosition = 0;
        private class ScriptLineAlt {
            public float StartTime = 1;
            public float StayTime = 1;
            public string LineText = "";
            public ScriptLineAlt(double startTime, double stayTime, string text) {
                StartTime = (float)startTime;
                StayTime = (float)stayTime;
                LineText = text;
            }
        }

        public void OnInputValueChanged()
        {
            var lastChanged = ScriptingInput.text;
            if (string.IsNullOrEmpty(lastChanged)) return;
            ParseTextScript();
            if (AutoAddSecondsToggle.isOn) {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
                    if (lastChanged.EndsWith("\r\n") || lastChanged.EndsWith("\n") || lastChanged.EndsWith("\r")) {
                        // ParseTextScript has just run on text that ends in a line break, and that
                        // empty last line is skipped, so lastLength already covers the line just
                        // finished. After "10 | 5 | a" and Enter, "15 | " is appended. The new
                        // text no longer ends in a line break, so a repeat call appends nothing.
                        lastChanged += lastLength.ToString(System.Globalization.CultureInfo.InvariantCulture) + " | ";
                        ScriptingInput.text = lastChanged;
                    }
                }
            }
        }

        public void OnEndEdit()
        {
            ParseTextScript();
        }

        public void OnDeselect()
        {
            ParseTextScript();
        }


        public void ParseTextScript(){
            ErrorMessage.text = "";
            LengthInfo.text = "";
            string script = ScriptingInput.text;
            if (string.IsNullOrEmpty(script)) {
                LengthInfo.text = textLengthEmpty;
                return;
            }
            // Any of the three line-break styles ends a line. Blank lines are skipped but still
            // counted, so error line numbers match what the user sees.
            var lines = Regex.Split(script, "\r\n|\r|\n");
            List<ScriptLineAlt> scriptLines = new List<ScriptLineAlt>();
            double startTime = 0;
            double stayLength = 0;
            for (int i = 0; i < lines.Length; i++) {
                var line = lines[i];
                if (string.IsNullOrEmpty(line)) continue;
                string[] parts = line.Split(new char[] { '|' });
                // Exactly two '|' separators are accepted, so a '|' inside the display text also
                // fails as an invalid format.
                if(parts.Length != 3) {
                    SetError("Error in Line " + (i + 1) + ", invalid format");
                    return;
                }
                // This is read before TryParse overwrites startTime and stayLength, so it is the previous
                // line's end time, or 0 for the first line. After "10 | 5 | a", a line starting at
                // 14 fails and one starting at 15 passes.
                double lastEndTime = startTime + stayLength;
                // NumberStyles.Float with the invariant format takes a dot as the decimal
                // separator: "2.5" parses and "2,5" does not.
                bool startTimeParsed = double.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out startTime);
                bool stayTimeParsed = double.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out stayLength);
                // Only leading spaces are removed, so text made only of spaces counts as empty,
                // while trailing spaces are kept.
                string displayText = parts[2].TrimStart();
                if(!startTimeParsed) {
                    SetError("Error in Line " + (i + 1) + ", could not parse StartTime");
                    return;
                }else if (!stayTimeParsed) {
                    SetError("Error in Line " + (i + 1) + ", could not parse StayTime");
                    return;
                } else if (lastEndTime > startTime) {
                    SetError("Error in Line " + ((i + 1) + ", Line begins before last line finishes at " + lastEndTime));
                    return;
                } else if (string.IsNullOrEmpty(displayText)) {
                    SetError("Error in Line " + (i + 1) + ", TextToDisplay is empty");
                    return;
                }
            }
            // After the loop these hold the last line's values, so the script ends where the last
            // line ends. If every line was blank they stay 0, and the label shows only its prefix.
            double totalLength = startTime + stayLength;
            // Both parts are truncated: 135.7 gives "2 minutes and 15 seconds", and 60 gives "1
            // minute" with no seconds part.
            int totalLengthMin = (int)(totalLength / 60);
            int totalLengthSecs = (int)(totalLength %60);
            string textLengthInfo = "Length of Script: ";
            if(totalLengthMin > 0) {
                if (totalLengthMin == 1)
                    textLengthInfo += "1 minute";
                else
                    textLengthInfo += totalLengthMin + " minutes";
            }
            if(totalLengthSecs > 0) {
                if (totalLengthMin > 0)
                    textLengthInfo += " and ";
                if(totalLengthSecs == 1)
                    textLengthInfo += "1 second";
                else
                    textLengthInfo += totalLengthSecs + " seconds";
            }
            LengthInfo.text = textLengthInfo;
            lastLength = totalLength;
        }

        /// <summary>
        /// Shows the short parse failure in the length label and the detail in the error label.
        /// </summary>
        private void SetError(string message) {
            LengthInfo.text = textLengthError;
            ErrorMessage.text = message;
        }

        public void SetText(string text) {
            // Null is stored as empty text, which parses to the unused-feature message.
            if (text == null) text = "";
            ScriptingInput.text = text;
            ParseTextScript();
        }

        public string GetText() {
            return ScriptingInput.text;
        }
    }

}
