namespace WELVINIA.Infrastructure.Enums
{
    /// <summary>
    /// Operations on the timeline blocks and popups.
    /// EqualLeft and NoEqualLeft are also the cursor states of a timeline row
    /// (0: on the resize edge of a block, 1: over a block).
    /// </summary>
    public enum Operator
    {
        EqualLeft = 0,
        NoEqualLeft = 1,
        Add,
        Edit,
        Update,
        Delete,
        Close,
        Quit,
        RightClick
    }
}
