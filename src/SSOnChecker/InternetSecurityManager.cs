using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace SSOnChecker
{
    /// <summary>
    /// Wrapper for IInternetSecurityManager.
    /// https://msdn.microsoft.com/en-us/library/bb250852%28v=vs.85%29.aspx
    /// </summary>
    public sealed class InternetSecurityManager : IDisposable
    {
        private IInternetSecurityManager ism;

        /// <summary>
        /// Creates IInternetSecurityManager object.
        /// </summary>
        public InternetSecurityManager()
        {
            // Creates the COM object by CLSID. The cast yields null if the object does not expose
            // the interface.
            this.ism = Activator.CreateInstance(
                Type.GetTypeFromCLSID(
                    new Guid("7b8a2d94-0ac9-11d1-896c-00c04Fb6bfc4"))) as IInternetSecurityManager;
        }

        /// <summary>
        /// Determines URL's zone.
        /// </summary>
        /// <param name="url">url to compare</param>
        /// <returns>answers zone, or -1 (URLZONE_INVALID) when it cannot be mapped</returns>
        public int getZoneFromUrl(string url)
        {
            int zone = 0;

            try
            {
                Marshal.ThrowExceptionForHR(this.ism.MapUrlToZone(url, out zone, 0));
            }
            catch (Exception)
            {
                zone = -1;
            }

            return zone;
        }

        /// <summary>
        /// Disposes the class.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Safe to call twice: the field is cleared after release.
            if (this.ism != null)
            {
                Marshal.ReleaseComObject(this.ism);
                this.ism = null;
            }

            GC.SuppressFinalize(this);
        }
    }
}
