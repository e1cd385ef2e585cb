using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace BrandingHelper
{
    /// <summary>
    /// ObrotroBrandingHelper class to access Obrotro receiver branding.
    /// </summary>
    public sealed class BrandingHelper
    {
        #region declarations
        /// <summary>
        /// Fallback title used whenever the branding library is missing or returns an empty name.
        /// </summary>
        public const string STR_DEFAULT_BRAND_NAME = "Obrotro Workspace";
        public const string DEFAULT_BROWSER_NAME = "Obrotro Enterprise Browser";

        /// <summary>
        /// Branding module id passed to GetBrandName by the BrandName property.
        /// </summary>
        public static int CWA_CoreComponent = 0;

        /// <summary>
        /// Values compared against the result of GetRebrandingType; BrandingType_None is also the
        /// result when the library cannot be loaded.
        /// </summary>
        public static int BrandingType_Muted = 0;
        public static int BrandingType_CoBranding = 1;
        public static int BrandingType_None = 2;

        /// <summary>
        /// Registry path under HKLM, then HKCU, that holds the install folder of the desktop
        /// client.
        /// </summary>
        public const string CWARegistryLocation = "Software\\Obrotro\\Install\\ICA Client";
        /// <summary>
        /// Registry path read instead of CWARegistryLocation when running as the standalone
        /// browser.
        /// </summary>
        public const string RegPathCebInstall = "Software\\Obrotro\\Install\\ObrotroEnterpriseBrowserV2";
        public const string CWALaunchLocation = "InstallFolder";

        /// <summary>
        /// Subfolder under the install folder that holds the branding library: Receiver for the
        /// client, Utilities for the browser.
        /// </summary>
        public const string Receiver = "Receiver";
        public const string CebUtilities = "Utilities";

        public const string BrandingLibrary = "ObrotroBrandingHelper.dll";
        public const string BrowserBrandingLibrary = "BrowserBrandingHelper.dll";

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPWStr)] string lpFileName);

        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        /// <summary>
        /// The native signature must match exactly: stdcall, wide strings, and the caller supplies
        /// the buffer and its size in characters.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall,
            CharSet = CharSet.Unicode)]
        private delegate bool GetBrandNameHandler([Out][MarshalAs(UnmanagedType.LPWStr)]
                                                 StringBuilder pstrAvailableWorkspaceName,
                                                  int iWorkspaceNameBuffSize, int iBrandingModule);

        [UnmanagedFunctionPointer(CallingConvention.StdCall,
            CharSet = CharSet.Unicode)]
        private delegate bool GetHelpURLHandler([Out][MarshalAs(UnmanagedType.LPWStr)]
                                                 StringBuilder pstrAvailableHelpUrl,
                                                 int iHelpURLBuffSize);

        [UnmanagedFunctionPointer(CallingConvention.StdCall,
           CharSet = CharSet.Unicode)]
        private delegate int GetRebrandingTypeHandler();

        /// <summary>
        /// Module handle from LoadLibrary. IntPtr.Zero means not loaded yet. It is never freed, so
        /// the delegates below stay callable for the life of the process.
        /// </summary>
        public IntPtr _hObrotroBrandHelper;
        private GetBrandNameHandler _PtrGetBrandNameHandler;
        private GetHelpURLHandler _PtrGetHelpURLHandler;
        private GetRebrandingTypeHandler _PtrGetRebrandingTypeHandler;
        #endregion
        #region private methods

        #region Private Members

        /// <summary>
        /// Static, so the last brand name fetched or defaulted is shared by every caller and
        /// survives a failed Init.
        /// </summary>
        static private string _strBrandName = string.Empty;
        /// <summary>
        /// The default name chosen by the last Init: the browser's or the workspace's.
        /// </summary>
        static private string _strDefaultBrandName = STR_DEFAULT_BRAND_NAME;
        /// <summary>
        /// Cached after the first non-empty result, so the library is asked for the help URL at
        /// most once.
        /// </summary>
        static private string _strHelpURL = string.Empty;
        static private BrandingHelper _ClassInstance = null;

        #endregion
        /// <summary>
        /// Reads InstallFolder from HKLM first and falls back to HKCU only when HKLM has no usable
        /// value. Returns an empty string (never throws) on any registry error. Returns null when
        /// the key exists but the value is absent in both hives.
        /// </summary>
        private string GetInstallPath(bool isIndependentBrowser)
        {
            try
            {
                string strFolderPath = ""; 
                string regPath = isIndependentBrowser ? RegPathCebInstall : CWARegistryLocation;

                using (var hive = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (hive != null)
                    {
                        strFolderPath = hive.GetValue(CWALaunchLocation)?.ToString();
                    }

                    if (string.IsNullOrEmpty(strFolderPath))
                    {
                        using (var userhive = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regPath))
                        {
                            if (userhive != null)
                            {
                                strFolderPath = userhive.GetValue(CWALaunchLocation)?.ToString();
                            }
                        }
                    }
                }

                return strFolderPath;
            }
            catch (Exception)
            {
                return "";
            }
        }

        private BrandingHelper()
        {
            // constructor 
            _hObrotroBrandHelper = IntPtr.Zero;
        }

        /// <summary>
        /// Idempotent: once the handle and all three delegates are set, later calls return true
        /// without touching the registry or the disk. A partial earlier load, where the handle is
        /// set but a delegate is missing, is retried.
        /// </summary>
        private bool IntializeBrandingLibrary(string path, bool isIndependentBrowser=false)
        {
            if (_hObrotroBrandHelper != IntPtr.Zero && _PtrGetBrandNameHandler != null
                && _PtrGetHelpURLHandler != null && _PtrGetRebrandingTypeHandler != null)
                return true;

            bool bResult = false;
            Process process = Process.GetCurrentProcess();
            string process_name = process.ProcessName;

            //Update this string array as we get new processes that require branding for Standalone Browser
            string[] browserProcessNames = new[] {"ObrotroEnterpriseBrowserApp","CebBootstrapperHelper","CebPrerequisiteInstaller","CEBInstaller","CEBUpdaterService","CEBUpdater","CEBDiagnosticTool"};

            // MainModule can throw for restricted processes. That happens outside the try below,
            // so such an exception reaches the caller.
            string _process_dir = Path.GetDirectoryName(process.MainModule.FileName);

            // Determine if it is a process of Standalone Browser
            isIndependentBrowser = browserProcessNames.Contains(process_name, StringComparer.OrdinalIgnoreCase) || isIndependentBrowser;
            string brandingHelper = isIndependentBrowser ? BrowserBrandingLibrary : BrandingLibrary;
            // Set before any load attempt, so a failed load still leaves the matching default name
            // in place for BrandName.
            _strBrandName = _strDefaultBrandName = isIndependentBrowser ? DEFAULT_BROWSER_NAME : STR_DEFAULT_BRAND_NAME;
            try
            {
                string installFolder = isIndependentBrowser ? CebUtilities : Receiver;
                // An empty path means searching in order: install folder from the registry (or the
                // process folder if none is recorded), the process folder, the process folder
                // plus the subfolder, and the parent folder plus the subfolder. The first
                // successful LoadLibrary wins.
                if (path == "")
                {
                    
                    // Using Installer Path to load the lbrary
                    // ---------> CW/ICA Path + Receiver/ Utilities + BrandingLibrary
                    string installerPath = GetInstallPath(isIndependentBrowser);
                    string brandingFilePath = string.IsNullOrEmpty(installerPath) ? 
                        Path.Combine(_process_dir, brandingHelper) :
                        Path.Combine(installerPath, installFolder, brandingHelper);

                    // Load the Branding Library
                    _hObrotroBrandHelper = LoadLibrary(brandingFilePath);

                    // If the library is not loaded try loading it from native bin folders
                    if (_hObrotroBrandHelper == IntPtr.Zero)
                    { 
                        _hObrotroBrandHelper = LoadLibrary(Path.Combine(_process_dir, brandingHelper));
                    }

                    // If the library is not loaded try loading it from native path Receiver or Utilities as per the locatoin of process
                    if (_hObrotroBrandHelper == IntPtr.Zero)
                    {
                        _hObrotroBrandHelper = LoadLibrary(Path.Combine(_process_dir, installFolder, brandingHelper));
                    }

                    // If the library is not loaded try loading it from Obrotro Workspace bin path Receiver or Utilities as per the locatoin of process
                    if(_hObrotroBrandHelper == IntPtr.Zero)
                    {
                        // GetDirectoryName returns null for a root directory. Path.Combine would
                        // then throw, and the catch below turns that into a false result.
                        _hObrotroBrandHelper = LoadLibrary(Path.Combine(Path.GetDirectoryName(_process_dir),
                            installFolder, brandingHelper));

                    }
                }
                else
                {
                    // An explicit path is tried alone, with no fallback locations.
                    _hObrotroBrandHelper = LoadLibrary(Path.Combine(path, brandingHelper));
                }

                if (_hObrotroBrandHelper != IntPtr.Zero)
                {
                    // Load the Branding Library Method Addresses

                    // Get the address of the GetBrandName function Branding Library
                    IntPtr address = GetProcAddress(_hObrotroBrandHelper, "GetBrandName");

                    // Get the address of the GetHelpURL function Branding Library
                    IntPtr addressHelpURL = GetProcAddress(_hObrotroBrandHelper, "GetHelpURL");

                    // Get the address of the GetRebrandingType function Branding Library
                    IntPtr addressRebrandingType = GetProcAddress(_hObrotroBrandHelper, "GetRebrandingType");

                    // All three exports are required. If any is missing, the handle stays set but
                    // the result is false, so the next Init tries again.
                    if (address != IntPtr.Zero && addressHelpURL != IntPtr.Zero && addressRebrandingType != IntPtr.Zero)
                    {
                        // Get method delegate for externally defined functions
                        _PtrGetBrandNameHandler = (GetBrandNameHandler)Marshal.GetDelegateForFunctionPointer(
                            address,
                            typeof(GetBrandNameHandler));

                        _PtrGetHelpURLHandler = (GetHelpURLHandler)Marshal.GetDelegateForFunctionPointer(
                            addressHelpURL,
                            typeof(GetHelpURLHandler));

                        _PtrGetRebrandingTypeHandler = (GetRebrandingTypeHandler)Marshal.GetDelegateForFunctionPointer(
                            addressRebrandingType,
                            typeof(GetRebrandingTypeHandler));

                        bResult = true;
                    }
                }
            }
            catch
            {
                // ignored
            }
            // Every failure, including exceptions, is reported only as false.
            return bResult;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Creates an object of ObrotroBrandingHelper class.
        /// </summary>
        /// <returns>an instance of ObrotroBrandingHelper</returns>
        public static BrandingHelper GetBrandingHelper()
        {
            // Lazy singleton without locking. Two threads calling this at the same moment could
            // each create an instance.
            if (_ClassInstance == null)
                _ClassInstance = new BrandingHelper();

            return _ClassInstance;
        }
        /// <summary>
        /// Intializes the Import library
        /// </summary>
        /// <param name="path"> path to bin where it has branding library</param>
        /// <returns>true if the initialization is successful, else false</returns>
        public bool Init(string path = "", bool isIndependentBrowser = false)
        {
            return IntializeBrandingLibrary(path, isIndependentBrowser);
        }

        /// <summary>
        /// Get the current brand name from Branding Library
        /// </summary>
        /// <param name="BrandingModule">branding library to be used</param>
        /// <returns> brand name, Obrotro Workspace</returns>
        public string GetBrandName(int BrandingModule = 0)
        {
            // Default brand name is Obrotro Workspace, or the browser default for the standalone browser
            try
            {
                if (_PtrGetBrandNameHandler != null)
                {
                    // Capacity 50 is passed to the native side as the buffer size, so a longer
                    // brand name depends on the library truncating to fit.
                    StringBuilder Brand_Name = new StringBuilder("", 50);
                    _PtrGetBrandNameHandler(Brand_Name, Brand_Name.Capacity, BrandingModule);
                    _strBrandName = Brand_Name.ToString();
                }
                // An empty result from the library falls back to the default name chosen by Init
                // rather than leaving the title blank.
                if (string.IsNullOrEmpty(_strBrandName))
                    _strBrandName = _strDefaultBrandName;
            }
            catch
            {
                _strBrandName = _strDefaultBrandName;
            }

            return _strBrandName;
        }

        /// <summary>
        /// Get the rebranding type from Branding Library
        /// </summary>
        /// <returns>Rebranding type</returns>
        public int GetRebrandingType()
        {
            // Stays BrandingType_None when the library was not loaded or the native call throws.
            int iRebrandingType = BrandingType_None;
            try
            {
                if (this._PtrGetRebrandingTypeHandler != null)
                {
                    iRebrandingType = this._PtrGetRebrandingTypeHandler();
                }
            }
            catch
            {
                // ignored
            }
            return iRebrandingType;
        }

        /// <summary>
        /// Get the HelpURL from Branding Library
        /// </summary>
        /// <returns>Help URL</returns>
        public string GetHelpURL()
        {
            try
            {
                // Only a non-empty URL is cached. An empty reply is asked for again on the next
                // call.
                if (!string.IsNullOrEmpty(_strHelpURL))
                    return _strHelpURL;

                if (_PtrGetHelpURLHandler != null)
                {
                    // Buffer of 1040 characters (130 * 8), with that capacity passed as the size.
                    StringBuilder helpURL = new StringBuilder("", 130 * 8);
                    _PtrGetHelpURLHandler(helpURL, helpURL.Capacity);
                    _strHelpURL = helpURL.ToString();
                }
            }
            catch
            {
                _strHelpURL = "";
            }

            return _strHelpURL;
        }

        /// <summary>
        /// Gets the Obrotro Workspace CW App
        /// </summary>
        /// <returns>Obrotro Workspace Name</returns>
        static public string BrandName
        {
            get
            {
                BrandingHelper objBrandingHelper = GetBrandingHelper();
                // Init is cheap after the first success, so each property access re-checks it. On
                // failure, the default name chosen during the attempt is returned.
                if (objBrandingHelper.Init())
                {
                    return objBrandingHelper.GetBrandName(CWA_CoreComponent);
                }
                return _strBrandName;
            }
        }

        /// <summary>
        /// Gets the help URL for the branded application
        /// </summary>
        /// <returns>help URL</returns>
        static public string HelpURL
        {
            get
            {
                BrandingHelper objBrandingHelper = GetBrandingHelper();
                if (objBrandingHelper.Init())
                {
                    return objBrandingHelper.GetHelpURL();
                }
                return "";
            }
        }

        /// <summary>
        /// Gets the rebranding type depending on which rebranding.xml file is placed in installation directory
        /// </summary>
        /// <returns>Get the current Rebranding Type from Branding library</returns>
        static public int RebrandingType
        {
            get
            {
                BrandingHelper objBrandingHelper = GetBrandingHelper();
                if (objBrandingHelper.Init())
                {
                    return objBrandingHelper.GetRebrandingType();
                }
                return BrandingType_None;
            }
        }

        /// <summary>
        /// Gets BrandingHelper DLL Handle
        /// </summary>
        /// <returns>BrandingHelper DLL Handle</returns>
        static public IntPtr GetBrandingDLLHandle(string path, bool isIndependentBrowser = false)
        {
            BrandingHelper objBrandingHelper = GetBrandingHelper();
            // Returns the shared handle owned by the BrandingHelper singleton. Callers must not
            // free it, because BrandingHelper keeps using it.
            if(objBrandingHelper != null && objBrandingHelper.Init(path, isIndependentBrowser))
            {
                return objBrandingHelper._hObrotroBrandHelper;
            }
            return IntPtr.Zero;
        }

        #endregion
    }
}
