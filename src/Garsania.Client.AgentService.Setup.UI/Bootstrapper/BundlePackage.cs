using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Garsania.Client.AgentService.Setup.UI.Bootstrapper
{
    /// <summary>
    /// A package of the bundle, read from a WixPackageProperties element of BootstrapperApplicationData.xml.
    /// </summary>
    public class BundlePackage
    {
        public BundlePackage(XElement element)
        {
            // A missing attribute gives null here, since the string cast of a null XAttribute
            // returns null instead of throwing.
            Id = (string)element.Attribute("Package");
            Name = (string)element.Attribute("DisplayName");
            // Starts empty; the package's features are attached after it is built.
            AllFeatures = new List<PackageFeature>();
        }

        public string Id { get; }
        public string Name { get; }
        public List<PackageFeature> AllFeatures { get; }

        public PackageState CurrentInstallState { get; set; }
        public RequestState RequestedInstallState { get; set; }
        public RelatedOperation RelatedOperation { get; set; }
        public Version Version { get; set; }

        /// <summary>
        /// Cleared by ClearAllStatuses, and checked only for packages whose requested state is
        /// Present.
        /// </summary>
        public bool CacheAcquired { get; set; }
        /// <summary>
        /// Set back to 0 by ClearRetries.
        /// </summary>
        public int DownloadRetries { get; set; }

        /// <summary>
        /// 0 when not run, 1 when done, below 0 the status it failed with.
        /// </summary>
        public int Status { get; set; }
    }
}
