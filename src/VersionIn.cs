/*
 * Version answer: the current version and whether an update is forced.
 */
using System;

[Serializable]
public class VersionIn
{
    public string currentVersion;
    public bool forceUpdate;
}
