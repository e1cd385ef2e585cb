using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Windows;

namespace BrandingHelperUI
{
    /// <summary>
    /// ObrotroBrandingHelperUI class to access Obrotro Branding Helper UI Module.
    /// </summary>
    public sealed class BrandingHelperUI
    {
        #region declarations

        /// <summary>
        /// Never assigned here, so it is 0, the image type requested for window icons.
        /// </summary>
        public static int CWA_CoreBrandingIcon;

        /// <summary>
        /// Get the image delegate 
        /// </summary>
        /// <param name="imageType">image type</param>
        /// <param name="cx">width of required image</param>
        /// <param name="cy">height of required image</param>
        /// <returns>image handle</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall,
            CharSet = CharSet.Unicode)]
        private delegate IntPtr GetImageHandler(int imageType, int cx, int cy);

        /// <summary>
        /// UPdate the pin property delegate
        /// </summary>
        /// <param name="hWnd">handle of the running application</param>
        /// <param name="strAppUserModelID">name of the process to be included in pin properties</param>
        /// <returns>0 if successful, else an integer index</returns>
        [UnmanagedFunctionPointer(CallingConvention.StdCall,
            CharSet = CharSet.Unicode)]
        private delegate int UpdatePinPropertyHandler(IntPtr hWnd, string strAppUserModelID);

        /// <summary>
        /// WM_SETICON takes ICON_SMALL or ICON_BIG in wParam and the icon handle in lParam.
        /// </summary>
        const uint WM_SETICON = 0x0080;
        const int ICON_SMALL = 0;
        const int ICON_BIG = 1;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, IntPtr lParam);

        #endregion
        #region private methods

        /// <summary>
        /// Same module handle as BrandingHelper, obtained through GetBrandingDLLHandle rather than
        /// loaded again.
        /// </summary>
        private IntPtr _hObrotroBrandHelper;
        private GetImageHandler _PtrGetImageHandler;
        private UpdatePinPropertyHandler _PtrUpdatePinProperty;
        private static BrandingHelperUI _ClassInstance;
        private BrandingHelperUI()
        {
            // constructor 
            _hObrotroBrandHelper = IntPtr.Zero;
        }
        /// <summary>
        /// Short-circuits only once the GetImage delegate exists. Loading the handle also
        /// initialises BrandingHelper's delegates as a side effect.
        /// </summary>
        private bool IntializeBrandingUILibrary(string path,  bool isIndependentBrowser=false)
        {
            if (_hObrotroBrandHelper != IntPtr.Zero && _PtrGetImageHandler != null)
                return true;

            bool bResult = false;
            try
            {
                // A false result here reflects BrandingHelper's own requirement of three exports,
                // on top of the two checked below.
                _hObrotroBrandHelper = BrandingHelper.BrandingHelper.GetBrandingDLLHandle(path, isIndependentBrowser );
                if (_hObrotroBrandHelper != IntPtr.Zero)
                {
                    // Load the Branding Library Method Addresses

                    // Get the address of the GetImage function, Branding Library
                    IntPtr addressGetImage = BrandingHelper.BrandingHelper.GetProcAddress(_hObrotroBrandHelper, "GetImage");

                    // Get the address of the UpdatePinProperty function, Branding Library
                    IntPtr addressUpdatePinProperty = BrandingHelper.BrandingHelper.GetProcAddress(_hObrotroBrandHelper, "UpdatePinProperty");

                    // Both exports are required. Without UpdatePinProperty, GetImage is left unset
                    // as well, and ApplyBranding does nothing.
                    if (addressGetImage != IntPtr.Zero && addressUpdatePinProperty != IntPtr.Zero)
                    {
                        // Get method delegate for externally defined functions
                        _PtrGetImageHandler = (GetImageHandler)Marshal.GetDelegateForFunctionPointer(
                            addressGetImage,
                            typeof(GetImageHandler));
                        _PtrUpdatePinProperty = (UpdatePinPropertyHandler)Marshal.GetDelegateForFunctionPointer(
                            addressUpdatePinProperty,
                            typeof(UpdatePinPropertyHandler));

                        bResult = true;
                    }
                }
            }
            catch
            {
            }
            return bResult;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Creates an object of ObrotroBrandingHelperUI class.
        /// </summary>
        public static BrandingHelperUI GetBrandingHelperUI()
        {
            if (_ClassInstance == null)
                _ClassInstance = new BrandingHelperUI();

            return _ClassInstance;
        }

        /// <summary>
        /// Intializes the Import library
        /// </summary>
        /// <param name="path">path to bin where it has branding library</param>
        /// <returns>true if the initialization is successful, else false</returns>
        public bool Init(string path = "", bool isIndependentBrowser = false)
        {
            return IntializeBrandingUILibrary(path, isIndependentBrowser);
        }

        /// <summary>
        /// Returns null when the library is not loaded. A zero size is passed through unchanged to
        /// the native side.
        /// </summary>
        public Icon GetImage(int imageType, int cx=0, int cy = 0)
        {
            Icon icon = null;
            if (this._PtrGetImageHandler != null)
            {
                IntPtr hIcon =  this._PtrGetImageHandler(imageType, cx, cy);
                // The Icon wraps the native handle. It does not take ownership of it or free it.
                icon = Icon.FromHandle(hIcon);
            }

            return icon;
        }

        /// <summary>
        /// Update the pin properties
        /// </summary>
        /// <param name="hWnd">handle of the running application</param>
        /// <param name="strAppUserModelID">name of the process to be included in pin properties</param>
        /// <returns>return 0 if successful, else an integer</returns>
        public int UpdatePinProperty(IntPtr hWnd, string strAppUserModelID)
        {
            // -1 means the export was not loaded. Otherwise the native return code is passed
            // through, with 0 meaning success.
            int iRetVal = -1;
            if(this._PtrUpdatePinProperty != null)
            {
                iRetVal = this._PtrUpdatePinProperty(hWnd, strAppUserModelID);
            }
            return iRetVal;
        }
        
        /// <summary>
        /// Applies branding on the form/window with the given corebranding icon
        /// </summary>
        /// <param name="DialogObj">Object of the form/window on which branding should be applied</param>
        /// <param name="bUpdateBrandName">Flag to update the text of the form/window or not, default is true</param>
        /// <param name="bUpdatePinProerty">Flag to update the pin property for the app associated with the form/window, default is false</param>
        public static void ApplyBranding(Form DialogObj, bool bUpdateBrandName = true, bool bUpdatePinProerty = false)
        {
            try
            {
                if(DialogObj != null)
                {
                    BrandingHelperUI objBrandingHelper = GetBrandingHelperUI();
                    // Init here loads both the UI exports and, through GetBrandingDLLHandle, the
                    // base branding exports, so the BrandName lookup below can reach the library.
                    if (objBrandingHelper.Init())
                    {
                        // update the window/form title text as brand name if flag is true
                        if(bUpdateBrandName)
                            DialogObj.Text = BrandingHelper.BrandingHelper.BrandName;

                        // fetch the big and small icons from the Branding Helper
                        Icon iconBig = objBrandingHelper.GetImage(CWA_CoreBrandingIcon, 128, 128);
                        Icon iconSmall = objBrandingHelper.GetImage(CWA_CoreBrandingIcon, 16, 16);

                        // Update the window/form big and small icons with branding icons
                        if (iconSmall != null && iconBig != null)
                        {
                            SendMessage(DialogObj.Handle, WM_SETICON, ICON_BIG, iconBig.Handle);
                            SendMessage(DialogObj.Handle, WM_SETICON, ICON_SMALL, iconSmall.Handle);
                        }

                        // update the pin property for the app
                        if (bUpdatePinProerty)
                        {
                            // wit process name for app user model id
                            objBrandingHelper.UpdatePinProperty(DialogObj.Handle,
                                Process.GetCurrentProcess().ProcessName); 
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Get brand name
        /// </summary>
        public static string BrandName
        {
            get
            {
                return BrandingHelper.BrandingHelper.BrandName;
            }
        }

        /// <summary>
        /// Applies branding on the form/window with the given corebranding icon
        /// </summary>
        /// <param name="WindowObj">Object of the form/window on which branding should be applied</param>
        /// <param name="bUpdateText">Flag to update the text of the form/window or not, default is true</param>
        /// <param name="bUpdatePinProerty">Flag to update the pin property for the app associated with the form/window, default is false</param>
        public static void ApplyBranding(Window WindowObj, bool bUpdateText = true, bool bUpdatePinProerty = false)
        {
            try
            {
                if(WindowObj != null)
                {
                    BrandingHelperUI objBrandingHelper = GetBrandingHelperUI();
                    if (objBrandingHelper.Init())
                    {
                        // update the window/form title text as brand name if flag is true
                        if (bUpdateText)
                            WindowObj.Title = BrandingHelper.BrandingHelper.BrandName;

                        // fetch the big and small icons from the Branding Helper
                        Icon iconSmall = objBrandingHelper.GetImage(CWA_CoreBrandingIcon, 32, 32);
                        Icon iconBig = objBrandingHelper.GetImage(CWA_CoreBrandingIcon, 128, 128);

                        // EnsureHandle creates the HWND if the window has not been shown yet, so
                        // this can run before Show.
                        IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(WindowObj).EnsureHandle();
                        if (hWnd != IntPtr.Zero)
                        {
                            // Update the window/form big and small icons with branding icons
                            SendMessage(hWnd, WM_SETICON, ICON_SMALL, iconSmall.Handle);
                            SendMessage(hWnd, WM_SETICON, ICON_BIG, iconBig.Handle);

                            // update the pin property for the app
                            if (bUpdatePinProerty)
                            {
                                // wit process name for app user model id
                                objBrandingHelper.UpdatePinProperty(hWnd, Process.GetCurrentProcess().ProcessName); 
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {
                // ignored
            }
        }
        #endregion
    }
}
