/*
 * Hosts the welcome view, with the supplied view model set as DataContext before the XAML
 * components are created.
 */
#region Using Directives

using System.Windows.Controls;
using Garsania.Client.AgentService.Setup.UI.ViewModels;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for Welcome.xaml
    /// </summary>
    public partial class Welcome : UserControl
    {
        public Welcome(WelcomeViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
