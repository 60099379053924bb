namespace WELVINIA.Infrastructure.Behavior.BehaviorWol
{
    /// <summary>
    /// Handles items dragged onto and dropped on a control that has DragDrop.IsDropTarget set.
    /// </summary>
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }
}
