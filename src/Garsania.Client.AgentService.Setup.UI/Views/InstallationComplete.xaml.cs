/*
 * Hosts the installation-complete view, setting the supplied view model as DataContext before
 * InitializeComponent so the bindings it creates already find it.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using Garsania.Client.AgentService.Setup.UI.ViewModels;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for InstallationComplete.xaml
    /// </summary>
    public partial class InstallationComplete : UserControl
    {
        public InstallationComplete(InstallationCompleteViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
