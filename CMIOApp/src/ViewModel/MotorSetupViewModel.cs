/*
 * View model for the motor setup screen; all its behavior comes from MyViewModelBase, and its two
 * axis-change hooks do nothing.
 */
using CMIOApp.Model;
using CMIOApp.Services;

namespace CMIOApp.ViewModel
{
    public class MotorSetupViewModel : MyViewModelBase
    {
        public MotorSetupViewModel(IDataService dataService) : base(dataService)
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
