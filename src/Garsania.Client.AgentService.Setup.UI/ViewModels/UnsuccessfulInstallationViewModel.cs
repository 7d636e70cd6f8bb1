/*
 * Backs the failure page. Close and view log reuse the main view model's commands, captured at
 * construction, while Retry plans again in the model's run mode.
 */
#region Using Directives

using System.Windows.Input;
using Garsania.Client.AgentService.Setup.UI.Helpers;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.ViewModels
{
    public class UnsuccessfulInstallationViewModel : ViewModelBase
    {
        private ICommand _retryCommand;
        private readonly ICommand _closeCommand;
        private readonly ICommand _viewLogCommand;

        public UnsuccessfulInstallationViewModel(MainWindowViewModel mainViewModel)
            : base(mainViewModel)
        {
            _closeCommand = mainViewModel.CloseCommand;
            _viewLogCommand = mainViewModel.ViewLogCommand;
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand; }
        }

        public ICommand ViewLogCommand
        {
            get { return _viewLogCommand; }
        }

        public ICommand RetryCommand
        {
            get
            {
                // Created on first read and cached, like the other wizard commands.
                return _retryCommand ?? (_retryCommand = new RelayCommand(
                  (param) =>
                  {
                      lock (this)
                      {
                          // The package and feature plan handlers stay subscribed from the first plan;
                          // BootstrapperOnPlanComplete removes itself each time.
                          Bootstrapper.PlanComplete += MainWindowViewModel.BootstrapperOnPlanComplete;
                          // A new plan raises the package and feature events again, so the
                          // handlers that are still subscribed record the planned states again
                          // before PlanComplete arrives.
                          Bootstrapper.Engine.Plan(Model.RunMode);
                      }
                  }, param => (true)));
            }
        }
    }
}
