/*
 * Backs the view shown when installation gives up after repeated failures, exposing the main
 * window's close and view-log commands plus one more command created on demand.
 */
#region Using Directives

using System.Windows;
using System.Windows.Input;
using Garsania.Client.AgentService.Setup.UI.Helpers;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.ViewModels
{
    public class InstallationIncompleteViewModel : ViewModelBase
    {
        private ICommand _emailLogCommand;
        private readonly ICommand _closeCommand;
        private readonly ICommand _viewLogCommand;

        public InstallationIncompleteViewModel(MainWindowViewModel mainViewModel)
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

        public ICommand EmailLogCommand
        {
            get
            {
                // The command is created on first read and cached, so every read returns the same
                // instance; it is always enabled and shows a message box when run.
                return _emailLogCommand ?? (_emailLogCommand = new RelayCommand(
                  (param) =>
                  {
                      lock (this)
                      {
                          MessageBox.Show("Email Log");
                      }
                  }, param => (true)));
            }
        }
    }
}
