namespace WELVINIA.Infrastructure.Behavior.BehaviorWol
{
    /// <summary>
    /// The IDropInfo that DragDrop hands to an IDropTarget.
    /// </summary>
    public class DropInfo : IDropInfo
    {
        public DropInfo(object data, int insertIndex)
        {
            this.Data = data;
            this.InsertIndex = insertIndex;
        }

        public object Data { get; private set; }

        public int InsertIndex { get; private set; }
    }
}
