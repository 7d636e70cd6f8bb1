/*
 * Backs the requirements page. Back returns the wizard to the welcome view. Install subscribes the
 * main view model's handlers to the bootstrapper's planning events and then asks the engine to
 * plan in the model's run mode.
 */
#region Using Directives

using System.Windows.Input;
using Garsania.Client.AgentService.Setup.UI.Helpers;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.ViewModels
{
    public class RequirementsViewModel : ViewModelBase
    {
        private ICommand _backCommand;
        private ICommand _installCommand;

        public RequirementsViewModel(MainWindowViewModel mainViewModel)
            : base(mainViewModel)
        {
        }

        public ICommand BackCommand
        {
            get
            {
                // Each command is created on first read and then cached, so bindings get the same
                // instance every time.
                return _backCommand ?? (_backCommand = new RelayCommand(
                  (param) =>
                  {
                      lock (this)
                      {
                          MainWindowViewModel.SetWelcomeView();
                      }
                  }, param => (true)));
            }
        }

        public ICommand InstallCommand
        {
            get
            {
                return _installCommand ?? (_installCommand = new RelayCommand(
                  (param) =>
                  {
                      lock (this)
                      {
                          // These subscriptions must come before Engine.Plan so the handlers
                          // receive this plan's package, feature and completion events; the retry
                          // command on the failure page relies on the package and feature
                          // subscriptions made here.
                          Bootstrapper.PlanPackageBegin += MainWindowViewModel.SetPackagePlannedState;
                          Bootstrapper.PlanMsiFeature   += MainWindowViewModel.SetFeaturePlannedState;
                          Bootstrapper.PlanComplete     += MainWindowViewModel.BootstrapperOnPlanComplete;
                          Bootstrapper.Engine.Plan(Model.RunMode);
                      }
                  }, param => (true)));
            }
        }
    }
}
