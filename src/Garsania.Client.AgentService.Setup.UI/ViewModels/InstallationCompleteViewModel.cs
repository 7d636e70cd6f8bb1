/*
 * Backs the view shown after a completed install. It reuses the close and view-log commands from
 * the main window's view model, and adds two commands that each pass a local web address to
 * Process.Start so the shell opens it with its default handler.
 */
#region Using Directives

using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Garsania.Client.AgentService.Setup.UI.Helpers;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.ViewModels
{
    public class InstallationCompleteViewModel : ViewModelBase
    {
        private ICommand   _launchCommand;
        private ICommand _testScanCommand;
        private readonly ICommand  _closeCommand;
        private readonly ICommand _viewLogCommand;

        /// <summary>
        /// The shared commands are copied once here, so these properties return the main view
        /// model's instances as they were at construction.
        /// </summary>
        public InstallationCompleteViewModel(MainWindowViewModel mainViewModel)
            : base(mainViewModel)
        {
            _closeCommand   = mainViewModel.CloseCommand;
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

        public ICommand LaunchCommand
        {
            get 
            {
                // The command is built on first read and cached in the field, so every read
                // returns the same instance; its can-execute delegate always returns true.
                return _launchCommand ?? (_launchCommand = new RelayCommand(
                  (param) =>
                  {
                      lock (this)
                      {
                          Process.Start("http://localhost:7779/status");
                      }

                  }, param => (true)));
            }
        }

        public ICommand TestScanCommand
        {
            get 
            {
                return _testScanCommand ?? (_testScanCommand = new RelayCommand(
                  (param) =>
                  {
                      lock (this)
                      {
                          Process.Start("http://localhost:7779/utilities");
                      }

                  }, param => (true)));
            }
        }
    }
}
