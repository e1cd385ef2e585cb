namespace SSOnChecker
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Strings
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Strings()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("SSOnChecker.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Detail_CredCaptureDisabled
        {
            get { return ResourceManager.GetString("Detail_CredCaptureDisabled", resourceCulture); }
        }

        internal static string Detail_CredCaptureEnabled
        {
            get { return ResourceManager.GetString("Detail_CredCaptureEnabled", resourceCulture); }
        }

        internal static string Detail_CurrentDomainUserFound
        {
            get { return ResourceManager.GetString("Detail_CurrentDomainUserFound", resourceCulture); }
        }

        internal static string Detail_CurrentDomainUserNotFound
        {
            get { return ResourceManager.GetString("Detail_CurrentDomainUserNotFound", resourceCulture); }
        }

        internal static string Detail_GroupPolicyDisabled
        {
            get { return ResourceManager.GetString("Detail_GroupPolicyDisabled", resourceCulture); }
        }

        internal static string Detail_GroupPolicyEnabled
        {
            get { return ResourceManager.GetString("Detail_GroupPolicyEnabled", resourceCulture); }
        }

        internal static string Detail_InternetSettingsAutoLogonDisabled
        {
            get { return ResourceManager.GetString("Detail_InternetSettingsAutoLogonDisabled", resourceCulture); }
        }

        internal static string Detail_InternetSettingsAutoLogonEnabled
        {
            get { return ResourceManager.GetString("Detail_InternetSettingsAutoLogonEnabled", resourceCulture); }
        }

        internal static string Detail_InternetSettingsAutoLogonWarning
        {
            get { return ResourceManager.GetString("Detail_InternetSettingsAutoLogonWarning", resourceCulture); }
        }

        internal static string Detail_LockdownPolicyDisabled
        {
            get { return ResourceManager.GetString("Detail_LockdownPolicyDisabled", resourceCulture); }
        }

        internal static string Detail_NetworkProviderFirstRegistered
        {
            get { return ResourceManager.GetString("Detail_NetworkProviderFirstRegistered", resourceCulture); }
        }

        internal static string Detail_NetworkProviderLateRegistered
        {
            get { return ResourceManager.GetString("Detail_NetworkProviderLateRegistered", resourceCulture); }
        }

        internal static string Detail_NetworkProviderNotRegistered
        {
            get { return ResourceManager.GetString("Detail_NetworkProviderNotRegistered", resourceCulture); }
        }

        internal static string Detail_NsgGroupPolicyDisabled
        {
            get { return ResourceManager.GetString("Detail_NsgGroupPolicyDisabled", resourceCulture); }
        }

        internal static string Detail_NsgGroupPolicyEnabled
        {
            get { return ResourceManager.GetString("Detail_NsgGroupPolicyEnabled", resourceCulture); }
        }

        internal static string Detail_RcgCertFoundOnVda
        {
            get { return ResourceManager.GetString("Detail_RcgCertFoundOnVda", resourceCulture); }
        }

        internal static string Detail_RcgCertNotFoundOnVda
        {
            get { return ResourceManager.GetString("Detail_RcgCertNotFoundOnVda", resourceCulture); }
        }

        internal static string Detail_RcgGroupPolicyDisabled
        {
            get { return ResourceManager.GetString("Detail_RcgGroupPolicyDisabled", resourceCulture); }
        }

        internal static string Detail_RcgGroupPolicyEnabled
        {
            get { return ResourceManager.GetString("Detail_RcgGroupPolicyEnabled", resourceCulture); }
        }

        internal static string Detail_RcgPreCheckFailed
        {
            get { return ResourceManager.GetString("Detail_RcgPreCheckFailed", resourceCulture); }
        }

        internal static string Detail_RcgPreCheckPassed
        {
            get { return ResourceManager.GetString("Detail_RcgPreCheckPassed", resourceCulture); }
        }

        internal static string Detail_ResolveBlocker_0
        {
            get { return ResourceManager.GetString("Detail_ResolveBlocker_0", resourceCulture); }
        }

        internal static string Detail_SkipVdaTestsOnClient
        {
            get { return ResourceManager.GetString("Detail_SkipVdaTestsOnClient", resourceCulture); }
        }

        internal static string Detail_SSOnInstalled
        {
            get { return ResourceManager.GetString("Detail_SSOnInstalled", resourceCulture); }
        }

        internal static string Detail_SSOnNotInstalled
        {
            get { return ResourceManager.GetString("Detail_SSOnNotInstalled", resourceCulture); }
        }

        internal static string Detail_SSonSvrNotRunning
        {
            get { return ResourceManager.GetString("Detail_SSonSvrNotRunning", resourceCulture); }
        }

        internal static string Detail_SSonSvrRunning
        {
            get { return ResourceManager.GetString("Detail_SSonSvrRunning", resourceCulture); }
        }

        internal static string Detail_StoreAuthAllowsPassthrough
        {
            get { return ResourceManager.GetString("Detail_StoreAuthAllowsPassthrough", resourceCulture); }
        }

        internal static string Detail_StoreAuthPassthroughRequired
        {
            get { return ResourceManager.GetString("Detail_StoreAuthPassthroughRequired", resourceCulture); }
        }

        internal static string Detail_StoreUnreachable
        {
            get { return ResourceManager.GetString("Detail_StoreUnreachable", resourceCulture); }
        }

        internal static string Detail_VdaCredDelegationAllowed
        {
            get { return ResourceManager.GetString("Detail_VdaCredDelegationAllowed", resourceCulture); }
        }

        internal static string Detail_VdaCredDelegationNotAllowed
        {
            get { return ResourceManager.GetString("Detail_VdaCredDelegationNotAllowed", resourceCulture); }
        }

        internal static string Detail_VdaRcgPolicyDisabled
        {
            get { return ResourceManager.GetString("Detail_VdaRcgPolicyDisabled", resourceCulture); }
        }

        internal static string Detail_VdaRcgPolicyEnabled
        {
            get { return ResourceManager.GetString("Detail_VdaRcgPolicyEnabled", resourceCulture); }
        }

        internal static string Detail_VdaVersionNotSupportedForRCG
        {
            get { return ResourceManager.GetString("Detail_VdaVersionNotSupportedForRCG", resourceCulture); }
        }

        internal static string Detail_VdaVersionSupportedForRCG
        {
            get { return ResourceManager.GetString("Detail_VdaVersionSupportedForRCG", resourceCulture); }
        }

        internal static string Error_UnknownTest_0
        {
            get { return ResourceManager.GetString("Error_UnknownTest_0", resourceCulture); }
        }

        internal static string Suit_SystemSupport
        {
            get { return ResourceManager.GetString("Suit_SystemSupport", resourceCulture); }
        }

        internal static string Suit_VdaRcgSupport
        {
            get { return ResourceManager.GetString("Suit_VdaRcgSupport", resourceCulture); }
        }

        internal static string Suite_Policy
        {
            get { return ResourceManager.GetString("Suite_Policy", resourceCulture); }
        }

        internal static string Suite_SSOnInstall
        {
            get { return ResourceManager.GetString("Suite_SSOnInstall", resourceCulture); }
        }

        internal static string Suite_StoreConfig_0
        {
            get { return ResourceManager.GetString("Suite_StoreConfig_0", resourceCulture); }
        }

        internal static string Test_DomainUserName
        {
            get { return ResourceManager.GetString("Test_DomainUserName", resourceCulture); }
        }

        internal static string Test_GroupPolicy
        {
            get { return ResourceManager.GetString("Test_GroupPolicy", resourceCulture); }
        }

        internal static string Test_InstalledWithSSOn
        {
            get { return ResourceManager.GetString("Test_InstalledWithSSOn", resourceCulture); }
        }

        internal static string Test_LogonCredentialCapture
        {
            get { return ResourceManager.GetString("Test_LogonCredentialCapture", resourceCulture); }
        }

        internal static string Test_NetworkProviderRegistration
        {
            get { return ResourceManager.GetString("Test_NetworkProviderRegistration", resourceCulture); }
        }

        internal static string Test_NsgGroupPolicy
        {
            get { return ResourceManager.GetString("Test_NsgGroupPolicy", resourceCulture); }
        }

        internal static string Test_RcgCertOnVda
        {
            get { return ResourceManager.GetString("Test_RcgCertOnVda", resourceCulture); }
        }

        internal static string Test_RcgCredDelegationOnVda
        {
            get { return ResourceManager.GetString("Test_RcgCredDelegationOnVda", resourceCulture); }
        }

        internal static string Test_RcgGroupPolicy
        {
            get { return ResourceManager.GetString("Test_RcgGroupPolicy", resourceCulture); }
        }

        internal static string Test_RcgPreCheck
        {
            get { return ResourceManager.GetString("Test_RcgPreCheck", resourceCulture); }
        }

        internal static string Test_RcgVdaPolicy
        {
            get { return ResourceManager.GetString("Test_RcgVdaPolicy", resourceCulture); }
        }

        internal static string Test_RcgVdaVersion
        {
            get { return ResourceManager.GetString("Test_RcgVdaVersion", resourceCulture); }
        }

        internal static string Test_SSOnRunning
        {
            get { return ResourceManager.GetString("Test_SSOnRunning", resourceCulture); }
        }

        internal static string Test_StoreAuthMethod_0
        {
            get { return ResourceManager.GetString("Test_StoreAuthMethod_0", resourceCulture); }
        }

        internal static string Test_StoreInternetSettings_0
        {
            get { return ResourceManager.GetString("Test_StoreInternetSettings_0", resourceCulture); }
        }
    }
}
