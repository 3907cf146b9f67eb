/// <summary>
/// Round phases that CurrentState reports, with underlying values 0, 1 and 2 in the order listed.
/// </summary>
public enum GameState
{
    warmup,
    game,
    result
}
