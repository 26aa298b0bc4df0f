using CMIOApp.Services;

namespace CMIOApp.ViewModel
{
    /// <summary>
    /// Diagnostics and graphing page; it follows the selected axis through the base class.
    /// </summary>
    public class MonitoringViewModel : MyViewModelBase
    {
        public MonitoringViewModel(IDataService dataService) : base(dataService)
        {

        }

        protected override void BeginSelectedAxisChanged()
        {

        }

        protected override void EndSelectedAxisChanged()
        {

        }
    }
}
