/*
 * Gives every wizard page the shared main view model, and through it the bootstrapper and the
 * model. It also provides helpers that reset or query the per-package state held in
 * Model.BundlePackages. All pages read and write the same package objects, so a reset made by one
 * page is seen by every other page.
 */
#region Using Directives

using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Garsania.Client.AgentService.Setup.UI.Bootstrapper;
using Garsania.Client.AgentService.Setup.UI.Helpers;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.ViewModels
{
    public abstract class ViewModelBase : NotifyPropertyChanged
    {
        protected ViewModelBase(MainWindowViewModel mainViewModel)
        {
            MainWindowViewModel = mainViewModel;
        }

        public MainWindowViewModel MainWindowViewModel { get; }

        public BootstrapperApplication Bootstrapper => MainWindowViewModel.Bootstrapper;

        public BootstrapperApplicationModel Model => MainWindowViewModel.Model;

        #region Methods

        public BundlePackage GetPackage(string packageId)
        {
            return MainWindowViewModel.GetPackage(packageId);
        }

        protected void ClearRetries()
        {
            foreach (var package in Model.BundlePackages)
            {
                package.DownloadRetries = 0;
            }
        }

        protected void ClearAllStatuses()
        {
            foreach (var package in Model.BundlePackages)
            {
                package.Status = 0;
                package.CacheAcquired = false;
            }
        }

        /// <summary>
        /// Only packages planned as Present are counted; if there are none, All returns true, so an
        /// empty plan counts as fully acquired.
        /// </summary>
        protected bool AllPackagesAcquired()
        {
            return Model.BundlePackages
                        .Where(pkg => pkg.RequestedInstallState == RequestState.Present)
                        .All(pkg => pkg.CacheAcquired);
        }

        /// <summary>
        /// Sets the same status on every package, whether or not it was planned; per BundlePackage,
        /// a negative value records the failure status.
        /// </summary>
        protected void FailAllPackagesWithStatus(int status)
        {
            foreach (var package in Model.BundlePackages)
            {
                package.Status = status;
            }
        }

        #endregion
    }
}
