/*
 * Copies the build values set in the inspector into the static Build properties in Awake, so other
 * code can read them without a scene reference. It also starts Unity crash reporting with
 * crashLogId.
 */
using System;
using UnityEngine;

public class BuildBehaviour : MonoBehaviour
{
    [Space]
    public string crashLogId;

    public string bundleName = "com.example.game";
    public string buildVersion = "1.0";
    public int code = 1;

    [Space]
    public string multiplayerVersion = "1.0";

    void Awake()
    {
        Build.BundleName = bundleName;
        Build.Version = buildVersion;
        Build.Code = code;
        Build.MultiplayerVersion = multiplayerVersion;

        UnityEngine.CrashLog.CrashReporting.Init(crashLogId, string.Empty, string.Empty);
    }
}

/// <summary>
/// Holds static values only, and its internal setters let this assembly's code, such as
/// BuildBehaviour, write them. They read null or 0 until that Awake runs.
/// </summary>
public abstract class Build
{
    public static string BundleName { get; internal set; }
    public static string Version { get; internal set; }
    public static int Code { get; internal set; }
    public static string MultiplayerVersion { get; internal set; }
}
