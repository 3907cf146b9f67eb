/*
 * Version request that Sender.GetVersion sends with an id, so its answer can be awaited.
 */
using System;

[Serializable]
public class VersionOut : NetworkMessage
{
    public string version;
}
