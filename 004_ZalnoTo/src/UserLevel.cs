namespace ZalnoTo
{
    /// <summary>
    /// Sydera is explicitly 4, which matches its implicit position after Admin at 3.
    /// </summary>
    public enum UserLevel
    {
        None,
        Web,
        Operator,
        Admin,
        Sydera = 4,
        Clear,
    }
}
