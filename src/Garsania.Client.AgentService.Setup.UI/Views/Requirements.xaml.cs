/*
 * Hosts the requirements view, giving it the supplied view model as DataContext before the XAML is
 * loaded so its bindings find it.
 */
#region Using Directives

using System.Windows.Controls;
using Garsania.Client.AgentService.Setup.UI.ViewModels;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.Views
{
    /// <summary>
    /// Interaction logic for Requirements.xaml
    /// </summary>
    public partial class Requirements : UserControl
    {
        public Requirements(RequirementsViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
