/*
 * Backs the welcome page. Its only command moves the wizard to the requirements view through the
 * main view model, and the command is built on first read and then cached.
 */
#region Using Directives

using System.Windows.Input;
using Garsania.Client.AgentService.Setup.UI.Helpers;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.ViewModels
{
    public class WelcomeViewModel : ViewModelBase
    {
        private ICommand _nextCommand;

        public WelcomeViewModel(MainWindowViewModel mainViewModel)
            : base(mainViewModel)
        {
        }

        public ICommand NextCommand
        {
            get
            {
                return _nextCommand ?? (_nextCommand = new RelayCommand(
                  (param) =>
                  {
                      lock (this)
                      {
                          MainWindowViewModel.SetRequirementsView();
                      }
                  }, param => (true)));
            }
        }
    }
}
