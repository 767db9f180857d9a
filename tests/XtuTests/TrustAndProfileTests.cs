/*
 * Checks that an unsigned file fails signature verification and that ProcessLibrary refuses it
 * with a SecurityException before it runs. Also checks that ProfileLibrary exports an added
 * profile as namespaced XML, refuses a profile marked PreventExport, and reports unknown or
 * removed names as invalid.
 */
namespace XtuTests
{
    using System.IO;
    using System.Linq;
    using System.Security;
    using System.Xml.Linq;
    using MineMex.ProcessLauncher;
    using MineMex.Profile;
    using Xunit;

    public class TrustAndProfileTests
    {
        [Fact]
        public void AnUnsignedProgramIsNeitherTrustedNorStarted()
        {
            string program = Path.GetTempFileName();
            // If the script ever ran, it would create a .ran file beside itself, so that file's
            // absence shows no launch happened.
            File.WriteAllText(program, "#!/bin/sh\ntouch \"$0.ran\"\n");
            try
            {
                using (FileStream file = File.OpenRead(program))
                {
                    Assert.False(new MineMex.SoftwareTrustVerification.SoftwareTrustVerification().VerifyFileSignature(file));
                }

                Assert.Throws<SecurityException>(() => new ProcessLibrary().ValidateAndLaunchProcess(program, string.Empty));
                Assert.False(File.Exists(program + ".ran"));

                // a server that cannot be reached never matches the pinned certificate
                Assert.False(new MineMex.SoftwareTrustVerification.SoftwareTrustVerification().IsTrustedCertificate(new System.Uri("https://localhost:1/"), "pinned"));
            }
            finally
            {
                File.Delete(program);
            }
        }

        [Fact]
        public void ExportWritesAnAddedProfileAsSchemaXmlUnlessPreventedOrUnknown()
        {
            var library = ProfileLibrary.Instance;
            string file = Path.GetTempFileName();
            var profile = new XtuTuningProfile { BenchmarkScore = "1234" };
            // The stored value is 1250 with the display text 1.250 V, and the export must hold the
            // raw value, not the display text.
            profile.TuningProfile.ProposedValues.Add(new TuningItem("34", new TuningValue { Value = 1250m, Display = "1.250 V" }, true, false));
            library.AddProfile(profile, "Export Test");
            // This profile is marked PreventExport, so exporting it must be refused.
            library.AddProfile(new XtuTuningProfile { PreventExport = true }, "Locked Test");
            try
            {
                Assert.Equal(ExportState.ExportSucceeded, library.ExportProfile("Export Test", file));
                XDocument xml = XDocument.Load(file);
                XNamespace ns = ProfileLibrary.ProfileSchemaNamespace;
                Assert.Equal(ns, xml.Root.Name.Namespace);
                Assert.Equal("Export Test", xml.Root.Element(ns + "ProfileName").Value);
                Assert.Equal("1250", xml.Descendants(ns + "TuningItem").Single().Element(ns + "ProposedValue").Element(ns + "Value").Value);

                Assert.Equal(ExportState.ExportPrevented, library.ExportProfile("Locked Test", file));
                Assert.Equal(ExportState.InvalidProfileId, library.ExportProfile("No Such Profile", file));
                // RemoveProfile returns true, and the removed name then counts as unknown to
                // export.
                Assert.True(library.RemoveProfile("Export Test"));
                Assert.Equal(ExportState.InvalidProfileId, library.ExportProfile("Export Test", file));
            }
            finally
            {
                // ProfileLibrary.Instance outlives this test, so the added profiles are removed
                // here even when an assertion fails.
                library.RemoveProfile("Locked Test");
                File.Delete(file);
            }
        }
    }
}
