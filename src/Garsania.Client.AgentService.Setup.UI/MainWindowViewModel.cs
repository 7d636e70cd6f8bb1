/*
 * Drives the setup screens and the engine's detect and plan sequence. The constructor creates one
 * view model per screen, subscribes the detect handlers and starts Detect. Detect callbacks store
 * current and requested states on the shared package and feature objects. DetectComplete removes
 * three handlers, then plans at once or shows the welcome screen. Plan callbacks copy the stored
 * requested states into the engine's arguments. PlanComplete either switches to the installation
 * screen or, without a UI, wires the installation view model directly. Screens change by assigning
 * CurrentView and CurrentLeftProgressView; engine callbacks reach them through the dispatcher.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Garsania.Client.AgentService.Setup.UI.Bootstrapper;
using Garsania.Client.AgentService.Setup.UI.Helpers;
using Garsania.Client.AgentService.Setup.UI.ViewModels;
using Garsania.Client.AgentService.Setup.UI.Views;

namespace Garsania.Client.AgentService.Setup.UI
{
    public class MainWindowViewModel : NotifyPropertyChanged
    {
        private BootstrapperApplicationModel _model;
        private FrameworkElement _currentView;
        private FrameworkElement _currentLeftProgressView;

        public MainWindowViewModel(BootstrapperApplicationModel model)
        {
            _model = model;
            
            WelcomeViewModel = new WelcomeViewModel(this);
            InstallationViewModel = new InstallationViewModel(this);
            RequirementsViewModel = new RequirementsViewModel(this);
            SuccessfulInstallationViewModel = new SuccessfulInstallationViewModel(this);
            InstallationIncompleteViewModel = new InstallationIncompleteViewModel(this);
            UnsuccessfulInstallationViewModel = new UnsuccessfulInstallationViewModel(this);
            
            InstallationCompleteViewModel = new InstallationCompleteViewModel(this);
            // This starts detection immediately, so the bootstrapper's Dispatcher must already be
            // set and every child view model must already exist.
            InitializeEvents();
        }

        public BootstrapperApplicationModel Model => _model;

        public IntPtr CurrentWindowHandle { get; set; }

        public FrameworkElement CurrentView
        {
            get => _currentView;
            set
            {
                _currentView = value;
                OnPropertyChanged(nameof(CurrentView));
                // Progress and result screens hide the cancel button. If the new view is not yet
                // hosted in a window, HideCancelButton finds no window and does nothing.
                if (CurrentView is Installation
                    || CurrentView is InstallationComplete
                    || CurrentView is UnsuccessfulInstallation
                    || CurrentView is InstallationIncomplete)
                {
                    HideCancelButton();
                }
            }
        }


        public FrameworkElement CurrentLeftProgressView
        {
            get => _currentLeftProgressView;
            set
            {
                _currentLeftProgressView = value;
                OnPropertyChanged(nameof(CurrentLeftProgressView));
            }
        }

        public BootstrapperApplication Bootstrapper => _model.Bootstrapper;


        public InstallationViewModel InstallationViewModel { get; }

        public RequirementsViewModel RequirementsViewModel { get; }

        public SuccessfulInstallationViewModel SuccessfulInstallationViewModel { get; }
        public InstallationIncompleteViewModel InstallationIncompleteViewModel { get; }
        public UnsuccessfulInstallationViewModel UnsuccessfulInstallationViewModel { get; }
        public InstallationCompleteViewModel InstallationCompleteViewModel { get; }

        public WelcomeViewModel WelcomeViewModel { get; }
        
        ICommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                return _closeCommand ?? (
                           _closeCommand =
                               new RelayCommand(
                                   param =>
                                   {
                                       // The lock serialises runs of this command on this
                                       // instance; it guards nothing else.
                                       lock (this)
                                       {

                                           this.Close();
                                       }
                                   }, (param => true)));
            }
        }

        ICommand _viewLogCommand;
        public ICommand ViewLogCommand
        {
            get
            {
                return _viewLogCommand ?? (
                           _viewLogCommand =
                               new RelayCommand(
                                   param =>
                                   {
                                       lock (this)
                                       {

                                           // A null or blank log path makes the command do
                                           // nothing.
                                           if (!string.IsNullOrWhiteSpace(Model.LogFile))
                                           {
                                               Process.Start(Model.LogFile);
                                           }
                                       }
                                   }, (param => true)));
            }
        }

        #region Methods
 
        public void Close()
        {
           
                // GetWindow returns null when CurrentView is null or not hosted, and then nothing
                // closes. Closing the window triggers MainWindow's Closing handler, which ends the
                // dispatcher loop.
                var window = Window.GetWindow(CurrentView);
                window?.Close();
            
        }

        public void SetInstallationIncompleteView()
        {
            // Each Set method builds a fresh left progress panel and a fresh view on every call,
            // setting the panel first.
            CurrentLeftProgressView = LeftProgressViewModel.GetInstallationUnsuccessfulProgress();
            CurrentView = new InstallationIncomplete(InstallationIncompleteViewModel);
        }
        public void SetUnsuccessfulInstallationView()
        {
            CurrentLeftProgressView = LeftProgressViewModel.GetInstallationUnsuccessfulProgress();
            CurrentView = new UnsuccessfulInstallation(UnsuccessfulInstallationViewModel);
        }
        public void SetInstallationCompleteView()
        {
            CurrentLeftProgressView = LeftProgressViewModel.GetSummaryProgress();
            CurrentView = new InstallationComplete(InstallationCompleteViewModel);
        }

        public void SetRequirementsView()
        {
            CurrentLeftProgressView = LeftProgressViewModel.GetRequirementProgress();
            CurrentView = new Requirements(RequirementsViewModel);
        }

        public void SetWelcomeView()
        {
            CurrentLeftProgressView = LeftProgressViewModel.GetWelcomeProgress();
            CurrentView = new Welcome(WelcomeViewModel);
        }

        public void SetInstallationView()
        {
            CurrentLeftProgressView = LeftProgressViewModel.GetInstallationProgress();
            CurrentView = new Installation(InstallationViewModel);
        }

        public void SetSuccessfulInstallationView()
        {
            CurrentLeftProgressView = LeftProgressViewModel.GetInstallationSuccessfulProgress();
            CurrentView = new SuccessfulInstallation(SuccessfulInstallationViewModel);
        }

        /// <summary>
        /// The handler unsubscribes itself first so that a later plan does not run it again.
        /// </summary>
        public void BootstrapperOnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            this.Bootstrapper.PlanComplete -= BootstrapperOnPlanComplete;

            if (Model.RunMode != LaunchAction.Uninstall && Model.DisplayMode != Display.None)
            {
                // The screen switch is queued on the UI dispatcher, so the view is created on the
                // thread that owns the window.
                Bootstrapper.Dispatcher.BeginInvoke(new Action(SetInstallationView), null);
            }
            else
            {
                // With no UI, no Installation view is built to call InitializeEvents, so it is
                // called here directly.
                InstallationViewModel.InitializeEvents();
            }
        }
        /// <summary>
        /// A package the list does not know leaves the engine's feature state unchanged. An unknown
        /// feature id on a known package makes First throw.
        /// </summary>
        public void SetFeaturePlannedState(object sender, PlanMsiFeatureEventArgs e)
        {
            var package = GetPackage(e.PackageId);
            if (package == null)
            {
                return;
            }
            var feature = package.AllFeatures.First(feat => feat.Id == e.FeatureId);
            e.State = feature.RequestedState;
        }
        public void SetPackagePlannedState(object sender, PlanPackageBeginEventArgs e)
        {
            var pkg = GetPackage(e.PackageId);
            if (pkg == null)
            {
                return;
            }

            // Only the package whose id matches this literal, ignoring case, gets its requested
            // state copied in; every other package keeps the state the engine proposed.
            if (pkg.Id.ToLower() == "GarsaniaHardwareService".ToLower())
            {
                e.State = pkg.RequestedInstallState;
            }
        }

        /// <summary>
        /// Returns null when no package has this id; ids are compared case-sensitively.
        /// </summary>
        public BundlePackage GetPackage(string packageId)
        {
            var package = Model.BundlePackages.FirstOrDefault(pkg => pkg.Id == packageId);
            return package;
        }

        #endregion


        private void HideCancelButton()
        {
            var window = Window.GetWindow(CurrentView);
            // Looks up the element named btnCancel in the window's name scope; a missing or
            // non-Button element is ignored.
            if (window?.FindName("btnCancel") is System.Windows.Controls.Button button)
            {
                button.Visibility = Visibility.Collapsed;
            }
        }
        private void InitializeEvents()
        {
            // All detect handlers are attached before Detect runs, so no callback is missed.
            Bootstrapper.DetectRelatedBundle += HandleExistingBundleDetected;
            Bootstrapper.DetectPackageComplete += SetPackageDetectedState;
            Bootstrapper.DetectRelatedMsiPackage += HandleExistingPackageDetected;
            Bootstrapper.DetectMsiFeature += SetFeatureDetectedState;
            Bootstrapper.DetectComplete += DetectComplete;
            Bootstrapper.Engine.Detect();
        }

   

        private void HandleExistingPackageDetected(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            // Related MSI packages with ids not in the list are ignored.
            var package = GetPackage(e.PackageId);
            if (package == null)
            {
                return;
            }
            package.RelatedOperation = e.Operation;
            package.Version = e.Version;
        }

        private void HandleExistingBundleDetected(object sender, DetectRelatedBundleEventArgs e)
        {
            Model.BundleVersion = e.Version;
            Model.BundleProductCode = e.ProductCode;
            Model.BundleRelatedOperation = e.Operation;
        }


        /// <summary>
        /// The current state is always recorded. A present package during uninstall is requested
        /// absent, and an absent package during install is requested present. Any other
        /// combination, such as present during install or any state during repair, leaves the
        /// requested state unchanged.
        /// </summary>
        private void SetPackageDetectedState(object sender, DetectPackageCompleteEventArgs args)
        {
            var package = GetPackage(args.PackageId);
            var state = args.State;
            if (package != null)
            {
                package.CurrentInstallState = state;
                if (state == PackageState.Present && Model.RunMode == LaunchAction.Uninstall)
                {
                    package.RequestedInstallState = RequestState.Absent;
                }
                else if (state == PackageState.Absent && Model.RunMode == LaunchAction.Install)
                {
                    package.RequestedInstallState = RequestState.Present;
                }
            }
        }

        /// <summary>
        /// Absent features are requested Local in every run mode, uninstall included. Local
        /// features become Absent for uninstall and stay Local otherwise. Other states and unknown
        /// features leave the requested state unchanged.
        /// </summary>
        private void SetFeatureDetectedState(object sender, DetectMsiFeatureEventArgs args)
        {
            var package = GetPackage(args.PackageId);
            if (package != null)
            {
                var feature = package.AllFeatures.FirstOrDefault(feat => feat.Id == args.FeatureId);
                var state = args.State;
                if (feature != null)
                {
                    feature.CurrentInstallState = state;
                    if (state == FeatureState.Absent)
                    {
                        feature.RequestedState = FeatureState.Local;
                    }
                    else if (state == FeatureState.Local)
                    {
                        feature.RequestedState = Model.RunMode == LaunchAction.Uninstall ? FeatureState.Absent : FeatureState.Local;
                    }
                }
            }
        }

        /// <summary>
        /// The related-bundle and related-MSI handlers stay attached; only the three handlers for
        /// package, feature and completion are removed.
        /// </summary>
        private void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            this.Bootstrapper.DetectPackageComplete -= SetPackageDetectedState;
            this.Bootstrapper.DetectMsiFeature -= SetFeatureDetectedState;
            this.Bootstrapper.DetectComplete -= DetectComplete;

            // Uninstall is planned automatically whatever the display mode. Any other non-Full
            // display plans the current run mode. A Full display shows the welcome screen instead.
            if (Model.RunMode == LaunchAction.Uninstall)
            {
                Bootstrapper.Engine.Log(LogLevel.Verbose, "Invoking automatic plan for uninstall");

                // Plan handlers are attached before Plan is called so that they receive its
                // callbacks.
                Bootstrapper.PlanPackageBegin += SetPackagePlannedState;
                Bootstrapper.PlanMsiFeature += SetFeaturePlannedState;
                Bootstrapper.PlanComplete += BootstrapperOnPlanComplete;
                Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
            }
            else if (Model.DisplayMode != Display.Full)
            {
                Bootstrapper.Engine.Log(LogLevel.Verbose, "Invoking automatic plan for non-interactive mode.");
                Bootstrapper.PlanPackageBegin += SetPackagePlannedState;
                Bootstrapper.PlanMsiFeature += SetFeaturePlannedState;
                Bootstrapper.PlanComplete += BootstrapperOnPlanComplete;
                Bootstrapper.Engine.Plan(Model.RunMode);
            }
            else
            {
                Bootstrapper.Dispatcher.BeginInvoke(new Action(SetWelcomeView), null);
            }
        }

    }
}
