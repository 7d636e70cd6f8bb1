/*
 * Drives the progress screen while the bootstrapper engine caches and applies packages, then picks
 * the result screen. InitializeEvents attaches the handlers and starts Apply. Cache events update
 * the acquire name and percentage, and execute events update the apply name and percentage and
 * record each package's status. ResolveSource and Error answer the engine's questions about
 * downloads and failures. ApplyComplete turns the final status into an exit code and, in full UI,
 * uses a retry counter that lasts from one run to the next to choose among four result views, each
 * switched on the bootstrapper's dispatcher.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Garsania.Client.AgentService.Setup.UI.Bootstrapper;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.ViewModels
{
    public class InstallationViewModel : ViewModelBase
    {
        private int _acquireProgress;
        private string _acquiringPackageName;
        private int _applyProgress;
        private string _applyingPackageName;
        /// <summary>
        /// Counts consecutive failed applies; ApplyBegin does not clear it, so its value carries
        /// from one Apply to the next.
        /// </summary>
        private int _installationRetries;
        /// <summary>
        /// Set by the Error handler when elevation fails, and read by ApplyComplete.
        /// </summary>
        private bool _elevationLaunchFailed;

        /// <summary>
        /// Known failure statuses with readable causes; ApplyComplete logs the matching cause, and
        /// for any status listed here calls FailAllPackagesWithStatus.
        /// </summary>
        private Dictionary<int, string> errorStatusCodes = new Dictionary<int, string>
        {
            { unchecked((int)0x80072EFE), "Internet connection issue" },
            { unchecked((int)0x80072EE7), "Downloading issue / Internet connection issue" },
            { unchecked((int)0x80070005), "Firewall issue" },
            { unchecked((int)0x80070002), "Failed caching, hash mismatch" },
            { unchecked((int)0x80070642), "An error occurred trying to elevate or process aborted" }
        };

        public InstallationViewModel(MainWindowViewModel mainViewModel)
            : base(mainViewModel)
        {
        }

        /// <summary>
        /// Each setter raises PropertyChanged even when the value is unchanged, so bindings refresh
        /// on every engine event that sets it.
        /// </summary>
        public string AcquiringPackageName
        {
            get { return _acquiringPackageName; }
            set
            {
                _acquiringPackageName = value;
                OnPropertyChanged("AcquiringPackageName");
            }
        }

        public int AcquireProgressPercentage
        {
            get { return _acquireProgress; }
            set
            {
                _acquireProgress = value;
                OnPropertyChanged("AcquireProgressPercentage");
            }
        }


        public string ApplyingPackageName
        {
            get { return _applyingPackageName; }
            set
            {
                _applyingPackageName = value;
                OnPropertyChanged("ApplyingPackageName");
            }
        }

        public int ApplyProgressPercentage
        {
            get { return _applyProgress; }
            set
            {
                _applyProgress = value;
                OnPropertyChanged("ApplyProgressPercentage");
            }
        }

        /// <summary>
        /// The handlers are attached before Engine.Apply so the apply's first events, such as
        /// ApplyBegin, reach them; the current window handle is given as the parent window only
        /// when some UI is shown, otherwise IntPtr.Zero.
        /// </summary>
        public void InitializeEvents()
        {
            Bootstrapper.ApplyBegin               += BootstrapperOnApplyBegin;
            Bootstrapper.ApplyComplete            += BootstrapperOnApplyComplete;
            Bootstrapper.ResolveSource            += EventProviderOnResolveSource;
            Bootstrapper.CacheAcquireBegin        += EventProviderOnCacheAcquireBegin;
            Bootstrapper.CacheAcquireProgress     += EventProviderOnCacheAcquireProgress;
            Bootstrapper.CacheAcquireComplete     += EventProviderOnCacheAcquireComplete;
            Bootstrapper.ExecutePackageBegin      += EventProviderOnExecutePackageBegin;
            Bootstrapper.ExecuteProgress          += EventProviderOnExecuteProgress;
            Bootstrapper.ExecutePackageComplete   += EventProviderOnExecutePackageComplete;
            Bootstrapper.ExecuteMsiMessage        += EventProviderOnExecuteMsiMessage;
            Bootstrapper.Error                    += EventProviderOnExecuteError;
            Bootstrapper.ExecuteFilesInUse        += EventProviderOnExecuteFilesInUse;
            Bootstrapper.Engine.Apply(this.Model.DisplayMode != Display.None ? this.MainWindowViewModel.CurrentWindowHandle : IntPtr.Zero);
        }

        private void EventProviderOnCacheAcquireBegin(object sender, CacheAcquireBeginEventArgs e)
        {
            lock (this)
            {
                // A package id that GetPackage does not match leaves the label empty instead of
                // throwing.
                var bp = GetPackage(e.PackageOrContainerId);
                AcquiringPackageName = bp?.Name ?? string.Empty;
            }
        }

        private void EventProviderOnCacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            lock (this)
            {
                // OverallPercentage covers the whole cache phase rather than the current package,
                // so the bar does not restart for each package.
                AcquireProgressPercentage = e.OverallPercentage;
            }
        }

        private void EventProviderOnCacheAcquireComplete(object sender, CacheAcquireCompleteEventArgs e)
        {
            lock (this)
            {
                // The package is flagged as cached before the AllPackagesAcquired check; when that
                // check returns true, the per-package text is replaced by the generic one and the
                // bar is forced to 100.
                var bp = GetPackage(e.PackageOrContainerId);
                if (bp != null)
                {
                    bp.CacheAcquired = true;
                }

                AcquiringPackageName = (bp?.Name ?? string.Empty) + " Acquiring Complete!";
             
                if (AllPackagesAcquired())
                {
                    AcquireProgressPercentage = 100;
                    AcquiringPackageName      = "Acquiring Complete!";
                }
            }
        }

        private void BootstrapperOnApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            // Resets per-run state at the start of each Apply; _installationRetries is left alone
            // so ApplyComplete can tell that the previous run failed.
            _elevationLaunchFailed = false;
            ClearRetries();
            ClearAllStatuses();
            AcquireProgressPercentage = ApplyProgressPercentage = 0;
            AcquiringPackageName = ApplyingPackageName = string.Empty;
        }

        private void EventProviderOnResolveSource(object sender, ResolveSourceEventArgs e)
        {
            // The counter is raised before the test. For a package with a download source and no
            // local file, the first and second calls answer Download and the third, at 3, answers
            // Ok. An existing local file or an empty download source answers Ok at once.
            var package = GetPackage(e.PackageOrContainerId);

            package.DownloadRetries++;
            e.Result = !(package.DownloadRetries >= 3 ||
                         File.Exists(e.LocalSource) ||
                         String.IsNullOrEmpty(e.DownloadSource))
                ? Result.Download
                : Result.Ok;
        }
        
        private void BootstrapperOnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // Detaches itself first, so this handler runs once per subscription.
            this.Bootstrapper.ApplyComplete -= BootstrapperOnApplyComplete;
         
            // Any negative status becomes exit code 1, and zero or positive becomes 0; that code
            // drives the view choice and is passed to Engine.Quit.
            Model.FinalResult = e.Status < 0 ? 1 : 0;

            // Result views appear only in full UI when not uninstalling; a full-UI uninstall falls
            // through to the final else and shuts down without one.
            if (Model.DisplayMode == Display.Full && Model.RunMode != LaunchAction.Uninstall)
            {
                // Forces both bars and labels to finished whatever the last progress events
                // reported.
                AcquireProgressPercentage   = 100;
                AcquiringPackageName        = "Acquiring Complete!";

                ApplyProgressPercentage     = 100;
                ApplyingPackageName         = "Applying Complete!";

                // Obtain log file path
                if (Bootstrapper.Engine.StringVariables.Contains("WixBundleLog"))
                {
                    // The path is stored only when the engine defines the variable; otherwise the
                    // model keeps its earlier LogFile value.
                    Model.LogFile = Bootstrapper.Engine.StringVariables["WixBundleLog"];
                }

                switch (Model.FinalResult)
                {
                    case 1:
                        // Package statuses are overwritten with the apply status only after an
                        // elevation failure or for a status in the table; other failures keep what
                        // ExecutePackageComplete recorded.
                        if (_elevationLaunchFailed || this.errorStatusCodes.Keys.Contains(e.Status))
                        {
                            FailAllPackagesWithStatus(e.Status);
                        }

                        var cause = string.Empty;
                        if (errorStatusCodes.ContainsKey(e.Status))
                        {
                            cause = errorStatusCodes[e.Status];
                        }

                        // Logs the status with its table cause, or N/A when the status is not
                        // listed.
                        this.Bootstrapper.Engine.Log(LogLevel.Verbose, string.Format("Status Code: {0}, possible cause: {1}", e.Status, string.IsNullOrWhiteSpace(cause) ? "N/A" : cause ));
                        
                        // The first failure makes the counter 1 and shows the unsuccessful view; a
                        // second failure in a row makes it 2, resets it to 0 and shows the
                        // incomplete view instead.
                        _installationRetries++;

                        if (_installationRetries > 1)
                        {
                            _installationRetries = 0;
                            
                            this.Bootstrapper.Engine.Log(LogLevel.Verbose, "Number of installation retries exceeded");
                            // View changes are queued on the bootstrapper's dispatcher with
                            // BeginInvoke, so this handler returns without waiting for the UI.
                            this.Bootstrapper.Dispatcher.BeginInvoke(
                                new Action(
                                    () =>
                                    {
                                        this.MainWindowViewModel.SetInstallationIncompleteView();
                                    }));
                        }
                        else
                        {
                            this.Bootstrapper.Dispatcher.BeginInvoke(
                                new Action(
                                    () =>
                                    {
                                        this.MainWindowViewModel.SetUnsuccessfulInstallationView();
                                    }));
                        }
                        break;

                    case 0:
                        // A success right after one failure (counter 1) clears the counter and
                        // shows the successful-installation view; a success with the counter at 0
                        // shows the plain complete view.
                        if (_installationRetries == 1)
                        {
                            _installationRetries = 0;
                            this.Bootstrapper.Dispatcher.BeginInvoke(
                                new Action(
                                    () =>
                                    {
                                        this.MainWindowViewModel.SetSuccessfulInstallationView();
                                    }));
                        }
                        else
                        {
                            this.Bootstrapper.Dispatcher.BeginInvoke(
                                new Action(
                                    () =>
                                    {
                                        this.MainWindowViewModel.SetInstallationCompleteView();
                                    }));
                        }
                        break;
                }
            }
            else if (Model.DisplayMode == Display.Passive)
            {
                // Passive mode closes the window asynchronously and quits with the exit code
                // without showing a result view.
                Bootstrapper.Engine.Log(LogLevel.Verbose, "Automatically closing the window for non-interactive install");
                Bootstrapper.Dispatcher.BeginInvoke(
                   new Action(
                     () =>
                     {
                         this.MainWindowViewModel.Close();
                     }));

                Bootstrapper.Engine.Quit(this.Model.FinalResult);
            } 
            else 
            {
                // Every other case, including no UI and a full-UI uninstall, stops the dispatcher
                // loop and quits with the exit code.
                Bootstrapper.Dispatcher.InvokeShutdown();
                Bootstrapper.Engine.Quit(this.Model.FinalResult);
            }
        }

        private void EventProviderOnExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs e)
        {
            lock (this)
            {

                // With no UI the answer is Ok, so the engine goes on without asking anyone.
                if (Model.DisplayMode == Display.None)
                {
                    e.Result = Result.Ok;
                }
                else
                {
                    var filesInUseMessage = new StringBuilder("The following files are in use. Please close the applications that are using them.\n");
                    foreach (var fileName in e.Files)
                    {
                        filesInUseMessage.AppendLine(" - " + fileName);
                    }

                    // Each file is listed on its own line; any button but OK answers Cancel, while
                    // OK leaves Result as the engine set it.
                    var result = MessageBox.Show(filesInUseMessage.ToString(), "Files In Use", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    if (result != MessageBoxResult.OK)
                    {
                        e.Result = Result.Cancel;
                    }
                }
            }
        }

        private void EventProviderOnExecuteError(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            lock (this)
            {
                // Outside full UI the handler returns without setting Result, leaving the engine's
                // own answer in place.
                if (Model.DisplayMode != Display.Full) 
                {
                    return;
                }

                if (e.ErrorType == ErrorType.Elevate)
                {
                    Bootstrapper.Engine
                                .Log(LogLevel.Verbose, 
                                     "An error occurred trying to elevate");
                    // Abort stops the apply, and the flag makes ApplyComplete fail all packages
                    // with the final status even when that status is not in the table.
                    e.Result = Result.Abort;
                    this._elevationLaunchFailed = true;
                    return;
                }

                // Authentication errors from a server or proxy ask the engine to try again; every
                // other error is answered Continue.
                if (e.ErrorType == ErrorType.HttpServerAuthentication || e.ErrorType == ErrorType.HttpProxyAuthentication)
                {
                    e.Result = Result.TryAgain; // retries download.
                }
                else
                {
                    e.Result = Result.Continue;
                }
            }
        }

        private void EventProviderOnExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
        }

        private void EventProviderOnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            lock (this)
            {
                var bp = GetPackage(e.PackageId);
                ApplyingPackageName = bp?.Name ?? string.Empty;
            }
        }

        private void EventProviderOnExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            lock (this)
            {
                ApplyProgressPercentage = e.OverallPercentage;
                // The label is also set on each progress event; a package id that GetPackage does
                // not find clears it.
                var bp = GetPackage(e.PackageId);

                ApplyingPackageName = bp != null ? bp.Name : string.Empty;
            }
        }

        private void EventProviderOnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            var bp = GetPackage(e.PackageId);
            ApplyingPackageName = (bp?.Name ?? string.Empty) + " Applying Complete!";

            if (bp != null)
            {
                // Negative statuses are stored as they are and any other status as 1, so a stored
                // 1 means the package completed without an error code.
                bp.Status = e.Status < 0 ? e.Status : 1;
            }
        }
    }
}
