/*
 * Serializable build settings: a build number, a version name, and scene lists for two separate
 * builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlatformBuilderConfig
{
    public int buildNumber = 0;
    public string VersionName;

    public List<String> scenesForTORRADOR;
    public List<string> scenesForSessionMaker;
}
