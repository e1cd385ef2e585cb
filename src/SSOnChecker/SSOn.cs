/*
 * Declares the status a check can end in and the interfaces the checker reads its inputs through:
 * an HTTP request factory, a registry reader, and a store that reports its URL, available auth
 * methods and passthrough settings.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.ClientAuth;
using SSOnChecker.Http;

namespace SSOnChecker
{
    /// <summary>
    /// NotRun is the first member, so a status that is never assigned reads as NotRun.
    /// </summary>
    internal enum SSOnTestStatus
    {
        NotRun,
        Blocked,
        Passed,
        PassedWithIssues,
        Failed
    }

    public interface IHttpRequestFactory
    {
        IHttpRequest BuildRequest();
    }

    public interface IRegistryReader
    {
        List<RegistryPair> ReadSubkeys(Microsoft.Win32.RegistryKey hive, string key);
        Dictionary<string, string> ReadAllValues(Microsoft.Win32.RegistryKey hive, string key);
        T GetValueOrDefault<T>(string key, string valueName, T defaultValue);
        bool ReadPolicy(string key, string valueName, bool defaultValue);
        string GetValueOrEmptyString(string key, string valueName);
    }

    public interface IStore
    {
        string Name { get; set; }
        Uri Url { get; }
        bool IsPassthroughEnabledOnServer();
        List<string> GetAvailableAuthMethods();
        bool IsPassthroughAllowed();
    }
}
