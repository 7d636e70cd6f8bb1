/*
 * Installation progress view. It binds to its view model and, after loading its XAML, calls the
 * view model's InitializeEvents, so every new instance makes that call again.
 */
using System.Windows.Controls;
using Garsania.Client.AgentService.Setup.UI.ViewModels;

namespace Garsania.Client.AgentService.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for Installation.xaml
    /// </summary>
    public partial class Installation : UserControl
    {
        public Installation(InstallationViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            viewModel.InitializeEvents();
        }
    }
}
