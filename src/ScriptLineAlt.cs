/*
 * Holds one timed line of text: when it starts, how long it stays, and the text itself, all stored
 * as decimals.
 */
using Newtonsoft.Json;

public class ScriptLineAlt
{
    public decimal StartTime = 1.0m;

    public decimal StayTime = 1.0m;

    public string LineText = "";

    public ScriptLineAlt(decimal startTime, decimal stayTime, string text)
    {
        StartTime = startTime;
        StayTime = stayTime;
        LineText = text;
    }

    /// <summary>
    /// The double and float overloads convert to decimal. Values outside decimal's range, or NaN,
    /// throw OverflowException.
    /// </summary>
    public ScriptLineAlt(double startTime, double stayTime, string text)
    {
        StartTime = (decimal)startTime;
        StayTime = (decimal)stayTime;
        LineText = text;
    }

    public ScriptLineAlt(float startTime, float stayTime, string text)
    {
        // A float-to-decimal cast keeps at most 7 significant digits, so 0.1f becomes 0.1m rather
        // than the float's exact binary value.
        StartTime = (decimal)startTime;
        StayTime = (decimal)stayTime;
        LineText = text;
    }
}
