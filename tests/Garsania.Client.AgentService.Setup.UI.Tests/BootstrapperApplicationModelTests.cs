/*
 * Tests that the model reads BootstrapperApplicationData.xml from the folder of the assembly that
 * holds BootstrapperApplicationModel. One test writes a sample manifest there, builds the model
 * and deletes the file in finally. The other test expects construction to throw
 * InvalidOperationException when no file exists, so it depends on the file having been removed.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Garsania.Client.AgentService.Setup.UI.Tests
{
    public class BootstrapperApplicationModelTests
    {
        private static readonly string ManifestPath = Path.Combine(
            Path.GetDirectoryName(typeof(BootstrapperApplicationModel).Assembly.Location),
            "BootstrapperApplicationData.xml");

        [Fact]
        public void ReadsPackagesAndFeaturesLeavingOutThePrerequisites()
        {
            File.WriteAllText(ManifestPath,
@"<?xml version=""1.0"" encoding=""utf-8""?>
<BootstrapperApplicationData xmlns=""http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData"">
  <WixBundleProperties DisplayName=""Garsania Agent Service"" LogPathVariable=""WixBundleLog"" Compressed=""yes"" Id=""{00000000-0000-0000-0000-000000000001}"" UpgradeCode=""{00000000-0000-0000-0000-000000000002}"" PerMachine=""yes"" />
  <WixPackageProperties Package=""NetFx48Web"" DisplayName=""Microsoft .NET Framework 4.8"" PackageType=""Exe"" />
  <WixPackageProperties Package=""GarsaniaHardwareService"" DisplayName=""Garsania Hardware Service"" PackageType=""Msi"" />
  <WixMbaPrereqInformation PackageId=""NetFx48Web"" LicenseUrl=""http://example.invalid/license"" />
  <WixPackageFeatureInfo Package=""GarsaniaHardwareService"" Feature=""Scanner"" />
  <WixPackageFeatureInfo Package=""GarsaniaHardwareService"" Feature=""Printer"" />
</BootstrapperApplicationData>");
            try
            {
                var model = new BootstrapperApplicationModel(new BootstrapperApplication());

                // NetFx48Web has a WixPackageProperties entry but is also named by
                // WixMbaPrereqInformation, so it must be left out, which leaves exactly one
                // package.
                var package = Assert.Single(model.BundlePackages);
                Assert.Equal("GarsaniaHardwareService", package.Id);
                Assert.Equal("Garsania Hardware Service", package.Name);
                // Features are expected in document order, and each must be linked back to the
                // package named by its Package attribute.
                Assert.Equal(new[] { "Scanner", "Printer" }, package.AllFeatures.Select(feature => feature.Id));
                Assert.All(package.AllFeatures, feature => Assert.Same(package, feature.Package));
            }
            finally
            {
                File.Delete(ManifestPath);
            }
        }

        [Fact]
        public void FailsWithoutTheManifest()
        {
            // Checks the precondition first: if a manifest was left behind, the test fails here
            // rather than reading that file.
            Assert.False(File.Exists(ManifestPath));

            Assert.Throws<InvalidOperationException>(() => new BootstrapperApplicationModel(new BootstrapperApplication()));
        }
    }
}
