/*
 * Sends each MNF log entry to the Unity console as "type : text". Init and every write report
 * success.
 */
using MNF;
using UnityEngine;

public class UnityLogWriter : ILogWriter
{
    public override bool OnInit()
    {
        return true;
    }

    public override void OnRelease()
    {
    }

    public override bool OnWrite(ENUM_LOG_TYPE logType, string logString)
    {
        Debug.Log(logType + " : " + logString);

        return true;
    }
}
