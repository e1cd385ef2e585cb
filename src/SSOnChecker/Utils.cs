/*
 * Holds shared helpers: a dictionary lookup that falls back to default, an XPath query over
 * request-token-choices XML, and a check of whether the URL's security zone logs the user on
 * automatically.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace SSOnChecker
{
    public static class Utils
    {
        /// <summary>
        /// Named values of the user logon action policy; IsIwaEnabled compares the policy it reads
        /// against them.
        /// </summary>
        private enum LogonPolicy : uint
        {
            AutomaticLogon = 0x00000000,
            Prompt = 0x00010000,
            AutomaticLogonOnlyInIntranetZone = 0x00020000,
            AnonymousLogon = 0x00030000
        }

        /// <summary>
        /// A null dictionary or a missing key both give default(TValue); a null key on a non-null
        /// dictionary still throws from TryGetValue.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(Dictionary<TKey, TValue> dict, TKey key)
        {
            if (dict == null) return default(TValue);
            if (!dict.TryGetValue(key, out TValue val)) return default(TValue);
            return val;
        }

        /// <summary>
        /// The xpath must use the ns prefix bound below to reach namespaced elements. DTDs are
        /// ignored and no resolver is set, and every matched node's text is lowercased, so callers
        /// must compare in lowercase.
        /// </summary>
        public static List<string> GetNodesFromXml(string xmlDoc, string xpath)
        {
            using (var reader = new StringReader(xmlDoc))
            {
                XmlReader xmlReader = new XmlTextReader(reader) { XmlResolver = null, DtdProcessing = DtdProcessing.Ignore };

                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings
                {
                    ValidationType = ValidationType.None,
                    DtdProcessing = DtdProcessing.Ignore
                };

                XmlReader documentReader = XmlReader.Create(xmlReader, xmlReaderSettings);

                XmlNamespaceManager namespaceManager = new XmlNamespaceManager(documentReader.NameTable);
                namespaceManager.AddNamespace("ns", "http://obrotro.com/delivery-services/1-0/auth/requesttokenchoices");

                XmlDocument xmlDocument = new XmlDocument() { XmlResolver = null };
                xmlDocument.Load(documentReader);

                List<string> nodes = new List<string>();
                foreach (XmlNode xmlNode in xmlDocument.SelectNodes(xpath, namespaceManager))
                {
                    nodes.Add(xmlNode.InnerText.ToLowerInvariant());
                }

                return nodes;
            }
        }

        /// <summary>
        /// Reads the four-byte UserLogon policy for the URL's zone: AutomaticLogon gives true in
        /// any zone, AutomaticLogonOnlyInIntranetZone gives true only when the zone is Intranet,
        /// and Prompt or AnonymousLogon give false.
        /// </summary>
        public static bool IsIwaEnabled(Uri url)
        {
            using (InternetZoneManager zm = new InternetZoneManager())
            {
                InternetSecurityManager sm = new InternetSecurityManager();
                var zone = (System.Security.SecurityZone)sm.getZoneFromUrl(url.ToString());
                uint action = BitConverter.ToUInt32(zm.GetZoneActionPolicy(zone, UrlAction.UserLogon, UrlZoneReg.Default, 4), 0);
                if (action == (uint)LogonPolicy.AutomaticLogon)
                {
                    return true;
                }
                if ((zone == System.Security.SecurityZone.Intranet) && (action == (uint)LogonPolicy.AutomaticLogonOnlyInIntranetZone))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
