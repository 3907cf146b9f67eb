/// <summary>
/// The two order sides, buy and sell, with underlying values 0 and 1.
/// </summary>
public enum OrderType
{
    buy,
    sell
}
