/*
 * Hosts the unsuccessful-installation view, setting the given view model as DataContext before
 * InitializeComponent so every binding in the XAML resolves against it.
 */
using System.Windows;
using System.Windows.Controls;
using Garsania.Client.AgentService.Setup.UI.ViewModels;

namespace Garsania.Client.AgentService.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for UnsuccessfulInstallation.xaml
    /// </summary>
    public partial class UnsuccessfulInstallation : UserControl
    {
        public UnsuccessfulInstallation(UnsuccessfulInstallationViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
