using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Garsania.Client.AgentService.Setup.UI.Bootstrapper
{
    /// <summary>
    /// A feature of an MSI package, read from a WixPackageFeatureInfo element of BootstrapperApplicationData.xml.
    /// </summary>
    public class PackageFeature
    {
        public PackageFeature(XElement element)
        {
            Id = (string)element.Attribute("Feature");
            // Names the owning package; Package is set from it after construction.
            PackageId = (string)element.Attribute("Package");
        }

        public string Id { get; }
        public string PackageId { get; }
        /// <summary>
        /// Null until the package whose Id equals PackageId is attached.
        /// </summary>
        public BundlePackage Package { get; set; }

        public FeatureState CurrentInstallState { get; set; }
        public FeatureState RequestedState { get; set; }
    }
}
