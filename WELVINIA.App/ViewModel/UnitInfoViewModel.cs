/*
 * Loads unit information into a WELVINIAUnitInfoModel while the view model is being constructed.
 * The download runs only when Authentication.CheckUserNameToAuThen returns true. If anything in
 * the try block throws and HandleExceptionNetwork.HandleException returns false, the same check
 * and download run once more, and an exception from that second attempt leaves the constructor.
 * Title and Content fulfil the INotification interface.
 */
using WELVINIA.Framework.Domain;
using System;

namespace WELVINIA.App.ViewModel
{
    using WELVINIA.App.Model;
    using WELVINIA.App.Utilities;
    using WELVINIA.Infrastructure;
    using WELVINIA.Infrastructure.MVVM;
    using WELVINIA.Infrastructure.Validation;


    /// <summary>
    /// UnitInfo 
    /// </summary>
    public class UnitInfoViewModel : ViewModelBase, WELVINIA.Infrastructure.MVVM.Interactivity.INotification
    {
        #region Properties
        private WELVINIAUnitInfoModel unitInfoModel;

        /// <summary>
        /// Gets or sets the unitInfoModel.
        /// </summary>
        public WELVINIAUnitInfoModel UnitInfoModel
        {
            set
            {
                this.SetProperty(ref this.unitInfoModel, value, "UnitInfoModel");

            }
            get
            {
                return this.unitInfoModel;
            }
        }
        #endregion

        public UnitInfoViewModel()
        {
            try
            {
                UnitInfoModel = new WELVINIAUnitInfoModel();
                if (Authentication.CheckUserNameToAuThen())
                {
                    this.UnitInfoModel.DownloadSetting("");
                }
            }
            catch (Exception ex)
            {
                if (!Infrastructure.Utilities.HandleExceptionNetwork.HandleException(ex))
                {
                    if (Authentication.CheckUserNameToAuThen())
                    {
                        this.UnitInfoModel.DownloadSetting("");
                    }
                }
            }
        }

        public string Title { get; set; }

        public object Content { get; set; }
    }
}
