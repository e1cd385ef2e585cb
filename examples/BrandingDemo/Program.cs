// Shows the branding libraries at work: prints the brand name, help URL and rebranding type, then
// applies the branding to a form and shows it until it is closed.
using System;
using System.Windows.Forms;

namespace BrandingDemo
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Console.WriteLine("Brand name: " + BrandingHelper.BrandingHelper.BrandName);
            Console.WriteLine("Help URL: " + BrandingHelper.BrandingHelper.HelpURL);
            Console.WriteLine("Rebranding type: " + BrandingHelper.BrandingHelper.RebrandingType);
            var form = new Form();
            BrandingHelperUI.BrandingHelperUI.ApplyBranding(form, true, true);
            Console.WriteLine("Form title: " + form.Text);
            Application.Run(form);
        }
    }
}
