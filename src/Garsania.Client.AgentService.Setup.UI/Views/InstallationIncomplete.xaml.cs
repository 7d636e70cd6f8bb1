/*
 * Screen for an incomplete installation. It sets its view model as the DataContext before loading
 * its XAML, so bindings resolve against it as soon as they load.
 */
using System.Windows.Controls;
using Garsania.Client.AgentService.Setup.UI.ViewModels;

namespace Garsania.Client.AgentService.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for InstallationIncomplete.xaml
    /// </summary>
    public partial class InstallationIncomplete : UserControl
    {
        public InstallationIncomplete(InstallationIncompleteViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
