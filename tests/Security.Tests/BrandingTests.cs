/*
 * Checks the branding helpers in two cases. When the branding library is found through the
 * InstallFolder registry value, the brand name, help URL, rebranding type, form title, icon and
 * pin property all come from it. When no library is found, the defaults appear. The constructor
 * sets the branding values the tests expect back through environment variables. It then records
 * the library's folder under InstallFolder, so each test starts with that folder registered, and
 * the base class clears the registry around every test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Branding = BrandingHelper.BrandingHelper;
using BrandingUI = BrandingHelperUI.BrandingHelperUI;

namespace Security.Tests
{
    /// <summary>
    /// The branding library stand-in is the one that the test command puts on LD_LIBRARY_PATH; it
    /// is found through the InstallFolder value, with the branding set here.
    /// </summary>
    public class BrandingTests : PluginTest
    {
        /// <summary>
        /// The branding helper is pointed at its library through the InstallFolder value under this
        /// machine key. The constructor sets it to the found folder, and the defaults test blanks
        /// it.
        /// </summary>
        private const string InstallKey = Machine + @"Software\Obrotro\Install\ICA Client";
        private readonly string nativeFolder;

        public BrandingTests()
        {
            Environment.SetEnvironmentVariable("BRANDING_NAME", "Test Brand");
            Environment.SetEnvironmentVariable("BRANDING_HELP_URL", "http://help.test/");
            Environment.SetEnvironmentVariable("BRANDING_TYPE", "1");
            // Takes the first LD_LIBRARY_PATH entry whose Receiver subfolder holds the branding
            // library. If no entry does, First throws and every test in the class fails at
            // construction.
            nativeFolder = Environment.GetEnvironmentVariable("LD_LIBRARY_PATH").Split(':')
                .First(folder => File.Exists(Path.Combine(folder, "Receiver", Branding.BrandingLibrary)));
            Set(InstallKey, "InstallFolder", nativeFolder);
        }

        [Fact]
        public void FoundThroughInstallFolder_GivesTheLibraryBranding()
        {
            Assert.Equal("Test Brand", Branding.BrandName);
            Assert.Equal("http://help.test/", Branding.HelpURL);
            // The type "1" set in the constructor is expected to read back as co-branding.
            Assert.Equal(Branding.BrandingType_CoBranding, Branding.RebrandingType);
            // A non-zero handle shows the library was really loaded from the install folder.
            Assert.NotEqual(IntPtr.Zero, Branding.GetBrandingDLLHandle(""));
        }

        [Fact]
        public void NotFound_GivesTheDefaults()
        {
            // A fresh domain has a branding helper that has loaded nothing yet.
            AppDomain domain = AppDomain.CreateDomain("branding", null, AppDomain.CurrentDomain.SetupInformation);
            // The working folder is process-wide, so it is saved here and restored in finally to
            // keep later tests unaffected.
            string workingFolder = Directory.GetCurrentDirectory();
            try
            {
                // No install folder is recorded, and the working folder, which is not searched,
                // holds the library.
                Directory.SetCurrentDirectory(Path.Combine(nativeFolder, "Receiver"));
                // Runs in the fresh domain so that its branding helper reads the registry anew
                // instead of reusing what this domain already loaded. Statics are per domain, so
                // the result comes back through domain data.
                domain.DoCallBack(ReadBrandingWithoutLibrary);
                // The defaults are the default brand name, an empty help URL and no rebranding
                // type.
                Assert.Equal(new object[] { Branding.STR_DEFAULT_BRAND_NAME, "", Branding.BrandingType_None },
                    (object[])domain.GetData("branding"));
            }
            finally
            {
                Directory.SetCurrentDirectory(workingFolder);
                // Calling Set inside the new domain runs PluginTest's static constructor there, so
                // this unload waits out its DomainUnload delay.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Static so that DoCallBack can run it in the other domain without an instance. Blanking
        /// InstallFolder there leaves the helper no folder to search.
        /// </summary>
        private static void ReadBrandingWithoutLibrary()
        {
            Set(InstallKey, "InstallFolder", "");
            AppDomain.CurrentDomain.SetData("branding", new object[] { Branding.BrandName, Branding.HelpURL, Branding.RebrandingType });
        }

        [Fact]
        public void ApplyBranding_SetsTheTitleOnlyWhenAsked()
        {
            using (var form = new Form { Text = "Before" })
            {
                // With false as the second argument, the title stays as it was.
                BrandingUI.ApplyBranding(form, false, true);
                Assert.Equal("Before", form.Text);
                // The one-argument overload sets the title to the brand name.
                BrandingUI.ApplyBranding(form);
                Assert.Equal("Test Brand", form.Text);
                Assert.Equal(form.Text, BrandingUI.BrandName);
            }
        }

        [Fact]
        public void ImageAndPinProperty_ComeFromTheLibrary()
        {
            BrandingUI ui = BrandingUI.GetBrandingHelperUI();
            // Init is asserted to succeed before the library's image and pin property are used.
            Assert.True(ui.Init());
            using (Icon icon = ui.GetImage(BrandingUI.CWA_CoreBrandingIcon, 32, 16))
            {
                // A width of 32 and a height of 16 differ, so a swapped pair would show up in the
                // size.
                Assert.Equal(new Size(32, 16), icon.Size);
            }
            using (var form = new Form())
            {
                // Zero is the result expected for a real window handle and the given name.
                Assert.Equal(0, ui.UpdatePinProperty(form.Handle, "BrandingTests"));
            }
        }
    }
}
