using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

public class SessionUtils
{

    public static String getLengthFormatted(float Length)
    {
        string n = "";

        TimeSpan t = TimeSpan.FromSeconds(Length);
        if (t.Days > 0)
        {
            n += ""+t.Days+(t.Days == 1 ? " day" : " days");
        }
        if (t.Hours > 0)
        {
            if (n.Length > 0) n += ", ";
            n += ""+t.Hours+(t.Hours == 1 ? " hour" : " hours");
        }
        if (t.Minutes > 0)
        {
            if (n.Length > 0) n += ", ";
            n += ""+t.Minutes+(t.Minutes == 1 ? " minute" : " minutes");
        }
        if (t.Seconds > 0)
        {
            if (n.Length > 0) n += ", ";
            n += "" + t.Seconds + (t.Seconds == 1 ? " second" : " seconds");
        }
        return n;
    }

    public static float MeasureTextScript(string ScriptingInput)
    {
        var input = ScriptingInput;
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

                var a = double.TryParse(parts[0].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out timestamp);
                var b = double.TryParse(parts[1].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out duration);
                var text = parts[2].TrimStart();
                if (!a) { return -1; }
                if (!b) { return -1; }
                if (lasttimestamp > timestamp) { return -1; }
                if (String.IsNullOrEmpty(text)) { return -1; }
            }
        }

        return (float)(timestamp + duration);
    }
}
