namespace WELVINIA.Infrastructure.Behavior.BehaviorWol
{
    /// <summary>
    /// What is being dropped and where.
    /// </summary>
    public interface IDropInfo
    {
        /// <summary>
        /// The dragged items, as an IList.
        /// </summary>
        object Data { get; }

        /// <summary>
        /// The index of the target item under the mouse, or the item count when the mouse is below the last item.
        /// </summary>
        int InsertIndex { get; }
    }
}
