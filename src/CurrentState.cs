using System;

/// <summary>
/// time is the second of the state in progress, counting from 1.
/// </summary>
[Serializable]
public class CurrentState
{
    public GameState state;
    public int game_id;
    public int packet_id;
    public int time;
}
