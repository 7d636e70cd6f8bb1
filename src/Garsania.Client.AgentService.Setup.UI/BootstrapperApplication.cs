/*
 * Hosts the WiX bootstrapper user interface on the engine's UI thread. Run closes the splash
 * screen and records the current thread's dispatcher. It then builds the model, which reads the
 * manifest, and the main view model, which starts detection at once. A window is shown only when
 * the action is not uninstall and display is not None. Run then pumps messages until that
 * dispatcher is shut down, and quits the engine with the model's FinalResult.
 */
using System;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Garsania.Client.AgentService.Setup.UI.Bootstrapper;

[assembly: BootstrapperApplication(typeof(Garsania.Client.AgentService.Setup.UI.BootstrapperApplication))]

namespace Garsania.Client.AgentService.Setup.UI
{
    public class BootstrapperApplication : Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication, IDisposable
    {
        protected override void Run()
        {
            this.Engine.CloseSplashScreen();
            // This must be set before the view model is built, because detection starts in its
            // constructor and its handlers marshal work through this dispatcher.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
            var model = new BootstrapperApplicationModel(this);
            var mainWindowViewModel = new MainWindowViewModel(model);

            // Uninstall and silent runs get no window, but detection and planning still go ahead
            // through the handlers the view model subscribed.
            if (model.RunMode != LaunchAction.Uninstall && model.DisplayMode != Display.None)
            {
                var mainWindow = new MainWindow(mainWindowViewModel);
                mainWindow.Show();
            }

            // Blocks until the dispatcher is shut down; MainWindow's Closing handler calls
            // InvokeShutdown to end this loop.
            Dispatcher.Run();
            // FinalResult is the exit code handed to the engine; it stays 0 unless something
            // assigns it.
            this.Engine.Quit(model.FinalResult);
        }

        public Dispatcher Dispatcher { get; private set; }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(managed: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool managed)
        {
            if (managed)
            {
            }
        }
        #endregion
    }
}
