/*
 * Static helpers for session lengths: one turns seconds into readable text, the other checks a
 * text script line by line and returns when its last line ends, or -1 when the script is empty or
 * malformed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

public class SessionUtils
{

    /// <summary>
    /// Joins only the nonzero day, hour, minute and second parts, singular for 1; for example 3725
    /// gives "1 hour, 2 minutes, 5 seconds", and anything under one second gives an empty string.
    /// </summary>
    public static String getLengthFormatted(float Length)
    {
        string formatted = "";

        TimeSpan time = TimeSpan.FromSeconds(Length);
        if (time.Days > 0)
        {
            formatted += ""+time.Days+(time.Days == 1 ? " day" : " days");
        }
        if (time.Hours > 0)
        {
            if (formatted.Length > 0) formatted += ", ";
            formatted += ""+time.Hours+(time.Hours == 1 ? " hour" : " hours");
        }
        if (time.Minutes > 0)
        {
            if (formatted.Length > 0) formatted += ", ";
            formatted += ""+time.Minutes+(time.Minutes == 1 ? " minute" : " minutes");
        }
        if (time.Seconds > 0)
        {
            if (formatted.Length > 0) formatted += ", ";
            formatted += "" + time.Seconds + (time.Seconds == 1 ? " second" : " seconds");
        }
        return formatted;
    }

    /// <summary>
    /// Each non-empty line must be timestamp|duration|text with invariant decimals, non-empty text
    /// and a start no earlier than the previous line's end; for example 0|5|a then 5|3|b returns 8,
    /// while 0|5|a then 4|3|b returns -1.
    /// </summary>
    public static float MeasureTextScript(string input)
    {
        if (string.IsNullOrEmpty(input)) { return -1; }
        string[] Lines = Regex.Split(input, "\r\n|\r|\n");
        var script = new List<ScriptLineAlt>();
        double timestamp = 0;
        double duration = 0;
        foreach (String Line in Lines)
        {
            if (!String.IsNullOrEmpty(Line))
            {
                string[] parts = Line.Split('|');
                if (parts.Length != 3)
                {
                    return -1;
                }

                var lasttimestamp = timestamp + duration;

                var timestampParsed = double.TryParse(parts[0].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out timestamp);
                var durationParsed = double.TryParse(parts[1].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out duration);
                var text = parts[2].TrimStart();
                if (!timestampParsed) { return -1; }
                if (!durationParsed) { return -1; }
                if (lasttimestamp > timestamp) { return -1; }
                if (String.IsNullOrEmpty(text)) { return -1; }
            }
        }

        return (float)(timestamp + duration);
    }
}
