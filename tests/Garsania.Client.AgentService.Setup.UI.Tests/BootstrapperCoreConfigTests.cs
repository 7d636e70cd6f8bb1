/*
 * Checks the deployed BootstrapperCore.config: its wix.bootstrapper/host section names an
 * assembly, and that assembly's BootstrapperApplicationAttribute must point at this project's
 * BootstrapperApplication type.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace Garsania.Client.AgentService.Setup.UI.Tests
{
    public class BootstrapperCoreConfigTests
    {
        [Fact]
        public void TheHostSectionLeadsToTheProjectsBootstrapperApplication()
        {
            var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootstrapperCore.config");
            // OpenMappedExeConfiguration reads the named file rather than the test runner's own
            // configuration.
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = configFile }, ConfigurationUserLevel.None);
            var host = (HostSection)configuration.GetSection("wix.bootstrapper/host");

            var assembly = Assembly.Load(host.AssemblyName);
            // If the assembly has no such attribute, GetCustomAttribute returns null and the
            // property read below fails the test with an exception.
            var attribute = (BootstrapperApplicationAttribute)Attribute.GetCustomAttribute(assembly, typeof(BootstrapperApplicationAttribute));

            Assert.Equal(typeof(BootstrapperApplication), attribute.BootstrapperApplicationType);
        }
    }
}
