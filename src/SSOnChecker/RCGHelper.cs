using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SSOnChecker
{
    /// <summary>
    /// RCG Acquire Credential Handle structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SECURITY_INTEGER
    {
        public uint LowPart;
        public int HighPart;

        /// <summary>
        /// SECURITY_INTEGER constructor
        /// </summary>
        /// <param name="dummy"> input to be intialize LowPart and HighPart variables</param>
        public SECURITY_INTEGER(int dummy)
        {
            LowPart = 0;
            HighPart = 0;
        }
    };

    /// <summary>
    /// RCG Acquire Credential Handle structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SECURITY_HANDLE
    {
        public IntPtr LowPart;
        public IntPtr HighPart;

        /// <summary>
        /// SECURITY_HANDLE constructor
        /// </summary>
        /// <param name="dummy"> input to be intialize LowPart and HighPart with null</param>
        public SECURITY_HANDLE(int dummy)
        {
            LowPart = HighPart = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Helper methods to get RCG env details
    /// </summary>
    internal static class RcgHelper
    {
        #region PInvoke

        // Credential use flags
        private const int SECPKG_CRED_OUTBOUND = 2;
        private const int SECPKG_CRED_INBOUND = 1;

        public const int SEC_E_OK = 0;

        /// <summary>
        /// Compared as a number with the part of the installed version before its first dot.
        /// </summary>
        public const string VDA_MIN_VER = "2308";

        /// <summary>
        /// The security package name. Can be CREDSSP, Kerberos, NTLM or WDigest, or KDC.
        /// </summary>
        public const string SECURITY_PKG = "CREDSSP";

        [DllImport("secur32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int AcquireCredentialsHandle(
            string pszPrincipal,                // name of principal
            string pszPackage,                  // name of package
            int fCredentialUse,                 // flags indicating use
            IntPtr PAuthenticationID,           // pointer to the id
            IntPtr pAuthData,                   // auth data
            int pGetKeyFn,                      // get key fn
            IntPtr pvGetKeyArgument,            // value to pass to GetKey
            ref SECURITY_HANDLE phCredential,   // (out) cred handle
            ref SECURITY_INTEGER ptsExpiry);    // (out) lifetime

        [DllImport("secur32", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern int FreeCredentialsHandle(
            ref SECURITY_HANDLE phCredential);  // handle to free

        #endregion

        /// <summary>
        /// Assumption: GACS Plugin and SSONChecker.exe will be used when the RCG feature enabled.
        /// This function can be used to check the RCG enabled state. RCG will be enabled only if following conditions are met
        /// 1. Endpoint is not domain joined or in WORKGROUP
        /// 2. CRG installed or Logged in user has elevented rights to eventlog / register plugin to Key chain
        /// 3. Secure store is running
        /// Checks the whether the CREDSSP package can be used
        /// </summary>
        /// <returns>int value which indicates the result.</returns>
        public static int CheckRcgCredHandleFlow()
        {
            // https://docs.microsoft.com/en-us/windows/desktop/api/sspi/nf-sspi-acquirecredentialshandlea - AcquireCredentialsHandle function
            SECURITY_INTEGER secExpiry = new SECURITY_INTEGER(0);
            SECURITY_HANDLE secCredHandle = new SECURITY_HANDLE(0);
            int iResult = -1;
            try
            {
                //issue SSPI call to acquire the credential
                iResult = AcquireCredentialsHandle(null,
                                                    SECURITY_PKG,
                                                    SECPKG_CRED_OUTBOUND,
                                                    IntPtr.Zero,
                                                    IntPtr.Zero,
                                                    0,
                                                    IntPtr.Zero,
                                                    ref secCredHandle,
                                                    ref secExpiry);
                // The handle is freed only when it was acquired. It is used only to probe
                // availability.
                if (iResult == SEC_E_OK)
                {
                    FreeCredentialsHandle(ref secCredHandle);
                }
            }
            catch { } // supress exceptions on error
            return iResult;
        }

        /// <summary>
        /// Reads policy registry with the value
        /// </summary>
        /// <param name="key"> key to be searched in registry</param>
        /// <param name="value"> value name of the registry</param>
        /// <returns> true if the value is set in registry, else false</returns>
        public static bool IsPolicyEnabled(string key, string value)
        {
            try
            {
                // The third argument is the default returned when the policy value is absent.
                return Dependencies.Registry.ReadPolicy(key, value, false);
            }
            catch { } // supress exceptions on error
            return false;
        }

        public const string RCGEnabledPolicyRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Obrotro\ICA Client\Engine\Lockdown Profiles\All Regions\Lockdown\Logon\Local Credentials\";
        public const string RCGEnabledPolicyValueName = "EnableEnhancedDomainPassthrough";

        public const string NsgEnabledPolicyRegistryKey = @"HKEY_LOCAL_MACHINE\Software\Policies\Obrotro\ICA Client\Engine\Lockdown Profiles\All Regions\Lockdown\Logon\NSGSSON";
        public const string NsgEnabledPolicyValueName = "Enabled";

        /// <summary>
        /// Check whether 'User Credential Access Method' policy set
        /// </summary>
        /// <returns> true if policy set, else false</returns>
        public static bool IsRCGEnabled()
        {
            return IsPolicyEnabled(RCGEnabledPolicyRegistryKey, RCGEnabledPolicyValueName);
        }

        /// <summary>
        /// IsNsgPolicyEnabled, checks both the Registry and the GACS for the NSGSSO feature.
        /// </summary>
        /// <returns> true if nsgsso policy registry is set, else false</returns>
        public static bool IsNsgPolicyEnabled()
        {
            // first check the GACS settings
            try
            {
                // GacsClientService.Init() will initialize GacsClientService.SharedInstance property.
                LibGacsClientService.Net.GacsClientService.Init(null, System.IO.Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName).FullName, true);
            }
            // on init failure, log reason and skip the GACS features
            catch (Exception ex)
            {
                Trace.WriteLine("Exception during GacsClientService.Init: " + ex.Message);
                // we will try the GPO in this case
            }

            // on init success read the status of the singleSignOnForNetscalarGateway settings
            try
            {
                var settingResult = LibGacsClientService.Net.GacsClientService.SharedService().GetBoolSetting(
                    "Authentication",                   // Category
                    "singleSignOnForNetscalarGateway",  // Key
                    null);                              // no optional filter

                if (settingResult.IsSuccess)
                {
                    Trace.WriteLine($"GACS GetBoolSetting succeeded for 'Authentication - singleSignOnForNetscalarGateway'. Value: {settingResult.SettingValue.Value}");
                    // A successful GACS read is final, even when it returns false.
                    return settingResult.SettingValue.Value;
                }
                else
                {
                    if (settingResult.Error != null)
                    {
                        Trace.WriteLine($"GACS GetBoolSetting failed for 'Authentication - singleSignOnForNetscalarGateway'. Error Code: {settingResult.Error.Code}, Description: {settingResult.Error.Description}");
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception when reading 'Authentication - singleSignOnForNetscalarGateway' or IsNsgPolicyEnabled: " + ex.Message);
            }

            // fall back to the GPO setting if we can not get the config from GACS
            return IsPolicyEnabled(NsgEnabledPolicyRegistryKey, NsgEnabledPolicyValueName);
        }

        public const string VdaRegistryKey = @"SOFTWARE\Obrotro\Obrotro Virtual Desktop Agent";
        public const string VdaValueName = "ProductInstalled";

        /// <summary>
        /// Check whether VDA machine or not
        /// </summary>
        /// <returns> true if VDA machine, else false</returns>
        public static bool IsVdaMachine()
        {
            // Any non-blank ProductInstalled value under the 64-bit HKLM view counts as a VDA.
            try
            {
                if (!string.IsNullOrWhiteSpace(GetValueFromRegistry64(RegistryHive.LocalMachine, VdaRegistryKey, VdaValueName)))
                    return true;
            }
            catch { } // supress exceptions on error
            return false;
        }

        public const string RcgCertRegistryKey = @"Software\Obrotro\HDX-Direct";
        public const string RcgCertValueName = "NSEeCertThumbprint";

        /// <summary>
        /// Check whether RCG certificate updated in VDA registry or not
        /// </summary>
        /// <returns> true if , else false</returns>
        public static bool IsVdaRCGCertAvailable()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(GetValueFromRegistry64(RegistryHive.LocalMachine, RcgCertRegistryKey, RcgCertValueName)))
                    return true;
            }
            catch { } // supress exceptions on error
            return false;
        }

        public const string RcgVdaPolicyRegistryKey = @"Software\Policies\Obrotro\IcaPolicies";
        public const string RcgVdaPolicyValueName = "RemoteCredentialGuard";

        /// <summary>
        /// Checks whether the 'Remote Credential Guard' RCG OS Policy is enabled on VDA
        /// </summary>
        /// <returns> true if identified , else false</returns>
        public static bool IsVdaRCGPOlicyEnabled()
        {
            try
            {
                // Only the exact string "1" counts. A DWORD 1 matches because its ToString is "1".
                if (GetValueFromRegistry64(RegistryHive.LocalMachine, RcgVdaPolicyRegistryKey, RcgVdaPolicyValueName) == TRUE)
                    return true;
            }
            catch { } // supress exceptions on error
            return false;
        }

        public const string RcgVdaCredDelegationRegistryKey = @"Software\Policies\Microsoft\Windows\CredentialsDelegation";
        public const string RcgVdaCredDelegationValueName = "AllowProtectedCreds";

        /// <summary>
        /// Checks whether the 'Restrict delegation of credentials to remote servers' policy is enabled on VDA
        /// </summary>
        /// <returns>true if identified , else false</returns>
        public static bool IsVdaRcgCredDelegationAllowed()
        {
            try
            {
                if (GetValueFromRegistry64(RegistryHive.LocalMachine, RcgVdaCredDelegationRegistryKey, RcgVdaCredDelegationValueName) == TRUE)
                    return true;
            }
            catch { } // supress exceptions on error
            return false;
        }

        public const string VdaVersionRegistryKey = @"SOFTWARE\Obrotro\Obrotro Virtual Desktop Agent";
        public const string VdaVersionValueName = "ProductInstalled";
        /// <summary>
        /// Validates the version of the VDA
        /// </summary>
        /// <returns></returns>
        public static bool IsVdaVersionValid()
        {
            try
            {
                // Numeric comparison of the registry text before its first dot against
                // VDA_MIN_VER. An empty or non-numeric value gives false.
                if (int.TryParse(GetValueFromRegistry64(RegistryHive.LocalMachine, VdaVersionRegistryKey, VdaVersionValueName).Split('.')[0], out int version)
                    && version >= int.Parse(VDA_MIN_VER))
                    return true;
            }
            catch { } // supress exceptions on error
            return false;
        }
        public const string TRUE = "1";

        /// <summary>
        /// Get the value for given key name from Registry 64 Bit.
        /// </summary>
        /// <param name="hive">name of the registry type</param>
        /// <param name="key">key name for which value needs to be find</param>
        /// <param name="value">name of the value, name of the value, it is a name value pair</param>
        /// <returns>return the value for name value pair</returns>
        public static string GetValueFromRegistry64(RegistryHive hive, string key, string value)
        {
            string initValue = string.Empty;
            try
            {
                RegistryKey regBaseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);

                // The base key from OpenBaseKey is overwritten here and not closed separately.
                regBaseKey = regBaseKey.OpenSubKey(key);

                if (regBaseKey != null)
                {
                    initValue = regBaseKey.GetValue(value)?.ToString() ?? string.Empty;
                    // close registry
                    regBaseKey.Close();
                }
            }
            // suppress exception on error
            catch { }
            return initValue;
        }
    }
}
