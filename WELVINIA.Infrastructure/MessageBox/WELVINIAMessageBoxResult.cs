namespace WELVINIA.Infrastructure.MessageBox
{
    /// <summary>
    /// The button the user pressed in a CustomMessageBox.
    /// </summary>
    public enum WELVINIAMessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
        YesToAll,

        /// <summary>
        /// The yes-to-all answer of ShowDialogYesToAll, under the name some callers compare with.
        /// </summary>
        YesToAllOverwrite = YesToAll
    }
}
