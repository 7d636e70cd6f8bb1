/*
 * Hosts the successful-installation view; the supplied view model becomes the DataContext before
 * InitializeComponent, so the bindings resolve against it.
 */
using System.Windows;
using System.Windows.Controls;
using Garsania.Client.AgentService.Setup.UI.ViewModels;

namespace Garsania.Client.AgentService.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for SuccessfulInstallation.xaml
    /// </summary>
    public partial class SuccessfulInstallation : UserControl
    {
        public SuccessfulInstallation(SuccessfulInstallationViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
