/*
 * Validates a timed text script typed by the user and keeps CurrentSessionModel.TextScript in step
 * with it. Each non-empty line must read start | stay | text, with start and stay as unsigned
 * decimal seconds, and each line must start no earlier than the previous one ended. Every
 * assignment to ScriptingInput re-runs ParseTextScript, which fills ErrorMessage or LengthInfo and
 * records the script's end time in lastLength. With AutoAddSecondsToggle on, OnInputValueChanged
 * uses lastLength to start a new line at the previous end.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using TorradorSessionMaker;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class TextScriptViewModel : MonoBehaviour
{
    private const string textLengthEmpty = "Text is empty, feature is unused.";
    private const string textLengthError = "Text cannot be parsed.";

    public string ErrorMessage;
    public string LengthInfo;

    private string _textScript;
    private string _scriptingInput;

    private double lastLength;
    private bool _autoAddSecondsToggle;

    public string TextScript
    {
        get => _textScript;
        set => _textScript = value;
    }

    public string ScriptingInput
    {
        get => _scriptingInput;
        set
        {
            _scriptingInput = value;
            ParseTextScript();
        }
    }

    public bool AutoAddSecondsToggle
    {
        get => _autoAddSecondsToggle;
        set => _autoAddSecondsToggle = value;
    }


    void Start()
    {
        EventBus.Instance.Register(this);
        UpdateSummary();
    }

    private void OnDestroy()
    {
        EventBus.Instance.Unregister(this);
    }


    #region EVENT HANDLERS (FOR SESSION UPDATE)

    public void OnEvent(CurrentSessionModel.SessionLoadedEvent e)
    {
        UpdateSummary();
    }

    public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e)
    {
        
    }

    #endregion
    
    private void UpdateSummary()
    {
        TextScript = CurrentSessionModel.TextScript;
        // Setting ScriptingInput parses the session's own script, which matches the session and so
        // writes nothing back.
        ScriptingInput = CurrentSessionModel.TextScript;
    }

    public void OnInputValueChanged()
    {
        string input = ScriptingInput;
        if (string.IsNullOrEmpty(input)) return;
        
        ParseTextScript();
        if (!AutoAddSecondsToggle) return;
        // Example: with lastLength 8, pressing Enter at the end appends '8 | '. That partial line
        // splits into two parts, so the setter's re-parse reports an invalid-format error until
        // stay time and text are added. lastLength comes from the parse just above, or from the
        // last successful one if it failed.
        if (!(input.EndsWith("\r\n") || input.EndsWith("\n") || input.EndsWith("\r"))) return;
        
        input = input + lastLength.ToString(CultureInfo.InvariantCulture) + " | ";
        ScriptingInput = input;
    }
    
        
    public void OnEndEdit()
    {
        ParseTextScript();
    }

    public void OnDeselect()
    {
        ParseTextScript();
    }

    public void ParseTextScript()
    {
        ErrorMessage = "";
        LengthInfo = "";
        string input = ScriptingInput;
        if (string.IsNullOrEmpty(input))
        {
            LengthInfo = textLengthEmpty;
            if (!string.IsNullOrEmpty(CurrentSessionModel.TextScript)) CurrentSessionModel.TextScript = input;
            return;
        }
        
        // Matching \r\n before \r and \n counts a Windows line break once, so error line numbers,
        // which also count blank lines, match what the user sees.
        string[] lines = Regex.Split(input, "\r\n|\r|\n");


        double startTime = 0;
        double stayTime = 0;

        for (int i = 0; i < lines.Length; i++)
        {
            if (string.IsNullOrEmpty(lines[i]))
            {
                continue;
            }

            string[] parts = lines[i].Split('|');
            if (parts.Length != 3)
            {
                SetError("Error in Line " + (i + 1) + ", invalid format");
                return;
            }

            // startTime and stayTime still hold the previous non-empty line's values here, so this
            // is where that line ended; for the first line it is 0.
            double lastKnownEnd = startTime + stayTime;

            // NumberStyles.AllowDecimalPoint alone admits no sign, exponent or thousands
            // separator, so a negative time fails to parse, and the invariant format requires '.'
            // as the decimal point.
            bool parsedStart = double.TryParse(parts[0].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo,
                out startTime);
            bool parsedStay = double.TryParse(parts[1].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo,
                out stayTime);
            var content = parts[2].TrimStart();

            if (!parsedStart)
            {
                SetError("Error in Line " + (i + 1) + ", could not parse StartTime");
                return;
            }

            if (!parsedStay)
            {
                SetError("Error in Line " + (i + 1) + ", could not parse StayTime");
                return;
            }

            if (lastKnownEnd > startTime)
            {
                SetError("Error in Line " + (i + 1) + ", Line begins before last line finishes at " + lastKnownEnd);
                return;
            }

            if (string.IsNullOrEmpty(content))
            {
                SetError("Error in Line " + (i + 1) + ", TextToDisplay is empty");
                return;
            }
        }

        // The last line's end is the script length, since ends cannot decrease. Example: 125.7
        // gives 2 minutes and 5 seconds, with the fraction truncated; 60 gives 1 minute.
        double totalLength = startTime + stayTime;
        int minutes = (int) (totalLength / 60);
        int seconds = (int) (totalLength % 60);
        
        string newLengthInfo = "Length of Script: ";
        if (minutes > 0)
        {
            if (minutes == 1)
            {
                newLengthInfo += "1 minute";
            } else
            {
                newLengthInfo += minutes + " minutes";
            }
        }
        if (seconds > 0)
        {
            if (minutes > 0)
            {
                newLengthInfo += " and ";
            }
            if (seconds == 1)
            {
                newLengthInfo += "1 second";
            }
            else
            {
                newLengthInfo += seconds + " seconds";
            }
        }

        LengthInfo  = newLengthInfo;

        lastLength = totalLength;

        // The script is written to the session only after it parses without error and differs from
        // the session's, or above when it empties the session's script.
        if (CurrentSessionModel.TextScript != ScriptingInput) CurrentSessionModel.TextScript = ScriptingInput;
    }


    private void SetError(string message)
    {
        LengthInfo = textLengthError;
        ErrorMessage = message;
    }
}
