namespace WELVINIA.Infrastructure.MessageBox
{
    /// <summary>
    /// The buttons a CustomMessageBox shows.
    /// </summary>
    public enum WELVINIAMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,

        /// <summary>
        /// OK and Cancel, asked before the unit's equipment information is updated.
        /// </summary>
        OKCancelLED
    }
}
