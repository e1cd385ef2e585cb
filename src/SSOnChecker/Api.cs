/*
 * Declares the native shapes used for Windows credential and URL zone calls: two CredSSP
 * credential structs and their submit-type enum, COM interfaces for urlmon's security manager and
 * zone manager, and the enums and struct passed to those interfaces. Every interface method is
 * marked PreserveSig, so a failing call returns its HRESULT as an int instead of throwing, and
 * callers must check it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace SSOnChecker
{
    /// <summary>
    /// Holds a submit type followed by two native pointers; C# structs default to sequential
    /// layout, so field order here is the native field order.
    /// </summary>
    struct CREDSSP_CRED
    {
        private CREDSSP_SUBMIT_TYPE Type;
        private IntPtr pSchannelCred;
        private IntPtr pSpnegoCred;
    }

    /// <summary>
    /// Embeds CREDSSP_CRED by value after four ints, so both structs must keep their field order
    /// and types for the combined layout to match.
    /// </summary>
    struct CREDSSP_CRED_EX
    {
        private CREDSSP_SUBMIT_TYPE Type;
        private int Version;
        private int Flags;
        private int Reserved;
        private CREDSSP_CRED Cred;
    }

    /// <summary>
    /// Values are explicit because they are not contiguous and must equal the native constants;
    /// renumbering any of them changes what native code receives.
    /// </summary>
    internal enum CREDSSP_SUBMIT_TYPE
    {
        CredsspPasswordCreds = 2,
        CredsspSchannelCreds = 4,
        CredsspCertificateCreds = 13,
        CredsspSubmitBufferBoth = 50,
        CredsspSubmitBufferBothOld = 51,
        CredsspCredEx = 100
    }
}

/// <summary>
/// urlmon's security manager. Only the slots up to MapUrlToZone are declared; their order follows
/// the native vtable.
/// </summary>
[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
Guid("79eac9ee-baf9-11ce-8c82-00aa004ba90b")]
public interface IInternetSecurityManager
{
    [PreserveSig]
    int SetSecuritySite(
    [In]
    IntPtr pSite);

    [PreserveSig]
    int GetSecuritySite(
    [Out]
    out IntPtr pSite);

    /// <summary>
    /// The zone number comes back through pdwZone; a non-zero return means pdwZone should not be
    /// trusted.
    /// </summary>
    [PreserveSig]
    int MapUrlToZone(
    [In, MarshalAs(UnmanagedType.LPWStr)]
    string pwszUrl,
    [Out]
    out int pdwZone,
    [In]
    int dwFlags);
}

/// <summary>
/// COM calls dispatch by vtable slot, so these methods must stay in this exact order with none
/// added or removed; moving one makes every later call hit the wrong native method.
/// </summary>
[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
Guid("79eac9ef-baf9-11ce-8c82-00aa004ba90b")]
public interface IInternetZoneManager
{
    [PreserveSig]
    int GetZoneAttributes(
    [In]
    uint dwZone,
    [In, Out]
    ref ZoneAttributes pZoneAttributes);

    [PreserveSig]
    int SetZoneAttributes(
    [In]
    uint dwZone,
    [In]
    ref ZoneAttributes pZoneAttributes);

    [PreserveSig]
    int GetZoneCustomPolicy(
    [In]
    uint dwZone,
    [In]
    ref Guid guidKey,
    [Out]
    out IntPtr ppPolicy,
    [In, Out]
    ref uint pcbPolicy,
    [In]
    uint urlZoneReg);

    [PreserveSig]
    int SetZoneCustomPolicy(
    [In]
    uint dwZone,
    [In]
    ref Guid guidKey,
    [In]
    IntPtr pPolicy,
    [In]
    uint cbPolicy,
    [In]
    uint urlZoneReg);

    /// <summary>
    /// pPolicy is a caller-allocated buffer of cbPolicy bytes; the IntPtr itself is not changed,
    /// only the memory it points to.
    /// </summary>
    [PreserveSig]
    int GetZoneActionPolicy(
    [In]
    uint dwZone,
    [In]
    uint dwAction,
    [Out]
    IntPtr pPolicy,
    [In]
    uint cbPolicy,
    [In]
    uint urlZoneReg);

    [PreserveSig]
    int SetZoneActionPolicy(
    [In]
    uint dwZone,
    [In]
    uint dwAction,
    [In]
    IntPtr pPolicy,
    [In]
    uint cbPolicy,
    [In]
    uint urlZoneReg);

    [PreserveSig]
    int PromptAction(
    [In]
    uint dwAction,
    [In]
    System.Runtime.InteropServices.HandleRef hwndParent,
    [In]
    System.Text.StringBuilder pwszUrl,
    [In]
    System.Text.StringBuilder pwszText,
    [In]
    uint dwPromptFlags);

    [PreserveSig]
    int LogAction(
    [In]
    uint dwAction,
    [In]
    System.Text.StringBuilder pwszUrl,
    [In]
    System.Text.StringBuilder pwszText,
    [In]
    uint dwLogFlags);

    /// <summary>
    /// The enumerator handle and zone count come back through pdwEnum and pdwCount; indexes 0 to
    /// count minus one are then read with GetZoneAt, and DestroyZoneEnumerator releases the handle.
    /// </summary>
    [PreserveSig]
    int CreateZoneEnumerator(
    [In, Out]
    ref uint pdwEnum,
    [In, Out]
    ref uint pdwCount,
    [In]
    uint dwFlags);

    [PreserveSig]
    int GetZoneAt(
    [In]
    uint dwEnum,
    [In]
    uint dwIndex,
    [In, Out]
    ref uint pdwZone);

    [PreserveSig]
    int DestroyZoneEnumerator(
    [In]
    uint dwEnum);

    [PreserveSig]
    int CopyTemplatePoliciesToZone(
    [In]
    uint dwTemplate,
    [In]
    uint dwZone,
    [In]
    uint dwReserved);
}

/// <summary>
/// Values are the action identifiers passed as dwAction to the zone manager.
/// </summary>
public enum UrlAction : int
{
    ActiveXScriptletRun = 0x00001209,
    DownloadUnsignedActiveX = 0x00001004,
    UserLogon = 0x00001A00
}

/// <summary>
/// Selects which registry hive zone policy is read from or written to.
/// </summary>
public enum UrlZoneReg : int
{
    Default = 0,
    LocalMachineKey = 1,
    CurrentUserKey = 2
}

/// <summary>
/// SizeConst counts characters, and with CharSet.Unicode each takes two bytes, so DisplayName fills
/// 520 bytes inline; longer strings are cut to fit. Size is expected to hold the structure's byte
/// size before the struct is passed in.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct ZoneAttributes
{
    public uint Size;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string DisplayName;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
    public string Description;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string IconPath;

    public uint TemplateMinLevel;

    public uint TemplateRecommended;

    public uint TemplateCurrentLevel;

    public uint Flags;
}
