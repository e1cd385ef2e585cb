using System;
using System.Runtime.InteropServices;
using System.Security;

namespace SSOnChecker
{
    /// <summary>
    /// Wrapper for IInternetZoneManager.
    /// </summary>
    public sealed class InternetZoneManager : IDisposable
    {
        private IInternetZoneManager izm;

        /// <summary>
        /// Creates IInternetZoneManager object.
        /// </summary>
        public InternetZoneManager()
        {
            this.izm = Activator.CreateInstance(
                Type.GetTypeFromCLSID(
                    new Guid("7b8a2d95-0ac9-11d1-896c-00c04fb6bfc4"))) as IInternetZoneManager;
        }

        /// <summary>
        /// Reads the policy of an URL action in a zone.
        /// </summary>
        /// <param name="zone">zone to read</param>
        /// <param name="action">URL action</param>
        /// <param name="reg">registry hive to read from</param>
        /// <param name="size">size of the policy in bytes</param>
        /// <returns>the policy bytes</returns>
        public byte[] GetZoneActionPolicy(SecurityZone zone, UrlAction action, UrlZoneReg reg, int size)
        {
            byte[] policy = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.ThrowExceptionForHR(this.izm.GetZoneActionPolicy((uint)zone, (uint)action, buffer, (uint)size, (uint)reg));
                Marshal.Copy(buffer, policy, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            return policy;
        }

        /// <summary>
        /// Disposes the class.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (this.izm != null)
            {
                Marshal.ReleaseComObject(this.izm);
                this.izm = null;
            }
        }
    }
}
