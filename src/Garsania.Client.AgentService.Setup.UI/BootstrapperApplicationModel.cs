/*
 * Holds the state that the setup UI shares. At construction it reads
 * BootstrapperApplicationData.xml from the assembly's folder. It builds the bundle package list,
 * leaving out packages named as prerequisite packages, and links each feature record to its
 * package in both directions. Display mode, run mode and command-line arguments are read live from
 * the bootstrapper's command. The bundle fields are filled in by the view model's detection
 * handlers, and FinalResult goes to the engine when Run ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Garsania.Client.AgentService.Setup.UI.Bootstrapper;


namespace Garsania.Client.AgentService.Setup.UI
{
    public class BootstrapperApplicationModel
    {
        public BootstrapperApplicationModel(BootstrapperApplication bootstrapper)
        {
            this.Bootstrapper = bootstrapper;
            // The list has to exist before Initialize appends the parsed packages.
            BundlePackages = new List<BundlePackage>();
            Initialize();
        }

        public BootstrapperApplication Bootstrapper { get; }

        public List<BundlePackage> BundlePackages { get; set; }
        public Display DisplayMode => this.Bootstrapper.Command.Display;
        public LaunchAction RunMode => this.Bootstrapper.Command.Action;
        /// <summary>
        /// Copies the arguments into a new list on every access.
        /// </summary>
        public IEnumerable<string> CommandLine => this.Bootstrapper.Command.GetCommandLineArgs().ToList();
        public int FinalResult { get; set; }

        private void Initialize()
        {
            var applicationData = ApplicationData;
            // Element and Attribute return null when missing, so a manifest without this element
            // or attribute makes this line throw NullReferenceException.
            var displayName = applicationData.Element(ManifestNamespace + "WixBundleProperties").Attribute("DisplayName").Value;
            var mbaPrereqs = applicationData.Descendants(ManifestNamespace + "WixMbaPrereqInformation").Select(x => new MBAPrereqPackage(x)).ToList();
            // A package is kept only when no prerequisite entry has the same id, compared
            // case-sensitively. For example, a prerequisite entry for "A" removes package "A" and
            // keeps "B". AddRange enumerates this deferred query once.
            var packages = applicationData.Descendants(ManifestNamespace + "WixPackageProperties").Select(x => new BundlePackage(x)).Where(pkg => mbaPrereqs.All(preReq => preReq.PackageId != pkg.Id));//Where not the ones that are referenced because those are vanished from the list
            BundlePackages.AddRange(packages);

            var features = applicationData.Descendants(ManifestNamespace + "WixPackageFeatureInfo");
            foreach (var feature in features)
            {
                var pacFeature = new PackageFeature(feature);
                // First throws InvalidOperationException when a feature names a package that is
                // not in the list, including a prerequisite package filtered out above.
                var package = BundlePackages.First(pkg => pkg.Id == pacFeature.PackageId);
                package.AllFeatures.Add(pacFeature);
                // This back-reference lets code that holds only a feature reach its package.
                pacFeature.Package = package;
            }
        }
       
        #region Bootstrapper Application Data
        /// <summary>
        /// This is the XML namespace of the elements in the bootstrapper application data manifest.
        /// </summary>
        static readonly XNamespace ManifestNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        /// <summary>
        /// The file is read and parsed again on every access; Initialize reads it once.
        /// </summary>
        private XElement ApplicationData
        {
            get
            {
                // The manifest is looked for next to this assembly, not in the current directory.
                var assemblyLocation = Path.GetDirectoryName(GetType().Assembly.Location);
                if (string.IsNullOrWhiteSpace(assemblyLocation))
                {
                    throw new NullReferenceException("Working folder is empty");
                }

                var fileName = Path.Combine(assemblyLocation, "BootstrapperApplicationData.xml");
                if (!File.Exists(fileName))
                {
                    throw new InvalidOperationException("Bootstrapper Application Data File does not exist");
                }

                try
                {
                    using (var sr = new StreamReader(fileName))
                    {

                        var contents = sr.ReadToEnd();
                        var xdocument = XDocument.Parse(contents);
                        // If the root element has another name, this returns null and Initialize
                        // then fails on its first Element call.
                        return xdocument.Element(ManifestNamespace + "BootstrapperApplicationData");
                    }

                }
                catch (Exception ex)
                {
                    // Any read or parse failure is rethrown as InvalidOperationException with the
                    // same message, carrying the failure's own inner exception rather than the
                    // failure itself.
                    throw new InvalidOperationException(ex.Message, ex.InnerException);
                }
            }
        }
        #endregion

        /// <summary>
        /// These three are overwritten on each related bundle the engine reports, so after several
        /// reports the last one's values remain.
        /// </summary>
        public Version BundleVersion { get; set; }
        public string BundleProductCode { get; set; }
        public RelatedOperation BundleRelatedOperation { get; set; }
        /// <summary>
        /// ViewLogCommand opens this path when it is not blank.
        /// </summary>
        public string LogFile { get; set; }
    }
}
