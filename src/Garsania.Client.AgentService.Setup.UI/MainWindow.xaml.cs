/*
 * Main installer window bound to MainWindowViewModel. It gives the view model its native handle
 * before the XAML loads. On closing it shuts down the bootstrapper's dispatcher, which ends Run's
 * message loop so the engine can quit. Holding the left button anywhere on the window drags it.
 */
using System.Windows.Input;
using System.Windows.Interop;
using Garsania.Client.AgentService.Setup.UI.Helpers;

namespace Garsania.Client.AgentService.Setup.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow(MainWindowViewModel viewModel)
        {
            // EnsureHandle creates the native window without showing it, so the handle is valid
            // before the window appears.
            viewModel.CurrentWindowHandle = new WindowInteropHelper(this).EnsureHandle();
            DataContext = viewModel;
            InitializeComponent();
            
            Closing += delegate
            {
                // Ending the dispatcher makes Dispatcher.Run return in
                // BootstrapperApplication.Run, which then calls Engine.Quit.
                viewModel.Model.Bootstrapper.Dispatcher.InvokeShutdown();
            };

            MouseDown += Window_MouseDown;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
    }
}
