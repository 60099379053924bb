namespace WELVINIA.App.ViewModel.AudioSetting
{
    /// <summary>
    /// What the name dialog (ReNameDialogViewModel) is opened for.
    /// </summary>
    public enum Mode
    {
        /// <summary>
        /// Remane is declared first, so it is this enum's default (zero) value.
        /// </summary>
        Remane,
        Download,
        Export
    }
}
