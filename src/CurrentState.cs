using System;

/// <summary>
/// time is the whole seconds already spent in the state.
/// </summary>
[Serializable]
public class CurrentState
{
    public GameState state;
    public int game_id;
    public int packet_id;
    public int time;
}
