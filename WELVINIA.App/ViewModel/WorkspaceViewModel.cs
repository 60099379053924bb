namespace WELVINIA.App.ViewModel
{
    /// <summary>
    /// Base of the view models shown as a tab of a screen.
    /// </summary>
    public abstract class WorkspaceViewModel : ViewModelBase
    {
    }
}
