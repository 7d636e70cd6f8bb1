using System.Xml.Linq;

namespace Garsania.Client.AgentService.Setup.UI.Bootstrapper
{
    /// <summary>
    /// A prerequisite of the managed bootstrapper application, read from a WixMbaPrereqInformation element of BootstrapperApplicationData.xml.
    /// </summary>
    public class MBAPrereqPackage
    {
        public MBAPrereqPackage(XElement element)
        {
            // Null when the element has no PackageId attribute, since the string cast gives null.
            PackageId = (string)element.Attribute("PackageId");
        }

        public string PackageId { get; }
    }
}
