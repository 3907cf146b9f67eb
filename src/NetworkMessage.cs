using System;

/// <summary>
/// What every frame carries: its type, and the id that an answer repeats for the request it
/// answers.
/// </summary>
[Serializable]
public class NetworkMessage
{
    public string type;
    public int id;
}
