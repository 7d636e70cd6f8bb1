/*
 * Backs the success page. It exposes the main view model's close and view-log commands, read once
 * at construction, so this page shares those command objects rather than making its own.
 */
#region Using Directives

using System.Windows.Input;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.ViewModels
{
    public class SuccessfulInstallationViewModel : ViewModelBase
    {
        private readonly ICommand _closeCommand;
        private readonly ICommand _viewLogCommand;

        public SuccessfulInstallationViewModel(MainWindowViewModel mainViewModel)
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
    }
}
