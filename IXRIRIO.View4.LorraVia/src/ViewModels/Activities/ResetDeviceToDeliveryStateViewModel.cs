using IXRIRIO.View4.LorraVia.Model.Activities;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    /// <summary>
    /// The reset to the delivery state, shown like any other activity.
    /// </summary>
    public class ResetDeviceToDeliveryStateViewModel : DefaultExportActivityViewModel
    {
        public ResetDeviceToDeliveryStateViewModel(ResetDeviceToDeliveryStateActivity a_resetDeviceToDeliveryStateActivity)
            : base(a_resetDeviceToDeliveryStateActivity)
        { }
    }
}
