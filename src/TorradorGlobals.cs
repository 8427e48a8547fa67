/*
 * Names the session folder that TorradorFileHandler builds inline under persistentDataPath.
 */
using UnityEngine;

public class TorradorGlobals
{
	public const string version1PathSuffix = ".v1Sessions";
}
