using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace SSOnChecker
{
    /**
     * Discover Stores, also supports multiple stores having the same name (adding a number next to them to avoid test collisions)
     */
    public static class StoreDiscovery
    {
        public static List<IStore> GetStoresWithUniqueNames()
        {
            Dictionary<string, int> storeNameToMaxIndex = new Dictionary<string, int>();
            List <IStore> result = new List<IStore>();

            // User stores come before machine stores, so on a name clash the user store keeps the
            // plain name and the machine store gets the suffix.
            List<RegistryPair> userStores = Dependencies.Registry.ReadSubkeys(Registry.CurrentUser, @"Software\Obrotro\Dazzle\Sites");
            List<RegistryPair> machineStores = Dependencies.Registry.ReadSubkeys(Registry.LocalMachine, @"Software\Obrotro\Dazzle\Sites");
            List<RegistryPair> storeKeys = new List<RegistryPair>(userStores);
            storeKeys.AddRange(machineStores);
            foreach (RegistryPair storeKey in storeKeys)
            {
                try
                {
                    IStore store = BuildStore(Dependencies.Registry.ReadAllValues(storeKey.Hive, storeKey.Key));

                    // If this name has appeared before, add the next number (which starts as 0) to the name
                    int index = 0;
                    // The first repeat of a name gets " (1)", the next " (2)", and so on. Example:
                    // three stores named A become "A", "A (1)" and "A (2)".
                    if (storeNameToMaxIndex.TryGetValue(store.Name, out index))
                    {
                        index++;
                        storeNameToMaxIndex[store.Name] = index;
                        // A renamed store is not itself recorded, so a later store literally named
                        // "A (1)" would still collide with it.
                        store.Name = $"{store.Name} ({index})";
                    }
                    // (Here, we know that the store doesn't have a duplicate name if the store name is not taken. Therefore we can always write to this key safely) 
                    else {
                        storeNameToMaxIndex[store.Name] = 0;
                    }

                    result.Add(store);
                } 
                catch (Exception)
                {
                    // Ignore store if not built
                }
            }
            return result;
        }

        private static IStore BuildStore(Dictionary<string, string> values)
        {
            // Note Store names can be configured to duplicate names. Also, the DisplayName != Name, also, the Name is for USER-only, not for SYSTEM-wide configurations.
            string type = (Utils.GetValueOrDefault(values, "type") ?? "").ToLowerInvariant();
            bool isPna;

            if (type == "pna")
            {
                isPna = true;
            } 
            else if (type == "ds")
            {
                isPna = false;
            } 
            else
            {
                throw new CheckerException("Unknown store type '{0}'", type);
            }

            string? url;
            // A store without a name still gets a test, listed under the placeholder name.
            string name = Utils.GetValueOrDefault(values, "name") ?? "(unknown store)";

            if (!isPna)
            {
                url = Utils.GetValueOrDefault(values, "resourcesUrl");
                return new StorefrontStore(url, name); // Null resources url will throw
            } else
            {
                // Must be PNA at this point.
                url = Utils.GetValueOrDefault(values, "configUrl");
                return new PnaStore(url, name);
            }
        }
    }

    // Storefront store
    public class StorefrontStore : IStore
    {
        string name; 
        Uri url;

        /// <summary>
        /// Set once discovery succeeds, so it runs at most once per instance; a discovery that
        /// throws is tried again by the next call.
        /// </summary>
        private bool hasDiscoveryRun = false;
        private List<string> discoveredMethods = new List<string>();

        public StorefrontStore(string url, string name)
        {
            this.name = name;
            // Throws on a null or malformed URL, which is what makes discovery skip such stores.
            this.url = new Uri(url);
        }

        string IStore.Name { 
            get => name; 
            set => name = value; 
        }
            

        Uri IStore.Url => url;


        public bool IsPassthroughEnabledOnServer()
        {
            DiscoverAvailableAuthMethods();
            // The comparison is case-sensitive against protocol names as returned by the server.
            return discoveredMethods.Contains("integratedwindows");
        }

        public override string ToString()
        {
            return $"Store: '{name}', Url: '{url}'. Auth methods: '{String.Join(", ", discoveredMethods)}'";
        }

        public List<string> GetAvailableAuthMethods()
        {
            DiscoverAvailableAuthMethods();
            // The returned list is the instance's own list, not a copy.
            return discoveredMethods;
        }

        private void DiscoverAvailableAuthMethods()
        {
            if (hasDiscoveryRun)
            {
                return;
            }
            var request = Dependencies.Http.BuildRequest();
            request.Method = "GET";
            request.Url = url;
            request.Accept = "*/*";

            Http.HttpResponse response = request.GetResponse();
            // The loop only repeats on 401. Each challenge is answered with a new POST and the new
            // response is examined again; there is no limit on how many rounds happen.
            while (true)
            {
                switch (response.HttpCode)
                {
                    case System.Net.HttpStatusCode.OK: // 200
                        // This means no authentication required
                        if (response.Body.Contains("resources xmlns=\"http://obrotro.com/delivery-services/2-0/resources\""))
                        {
                            discoveredMethods = new List<string>() { "anonymous" };
                            hasDiscoveryRun = true;
                            return;
                        }
                        throw new CheckerException("Unexpected http code: " + response.HttpCode.ToString());


                    case System.Net.HttpStatusCode.Ambiguous: // 300 
                        // we have choices, check them
                        discoveredMethods = ParseAuthMethodsFromChoicesResponse(response);
                        hasDiscoveryRun = true;
                        return;

                    case System.Net.HttpStatusCode.Unauthorized: // 401
                        string? headerValue = Utils.GetValueOrDefault(response.Headers, "WWW-Authenticate");
                        if (!Obrotro.DeliveryServices.ClientAuth.ObrotroAuthChallenge.IsObrotroAuthChallenge(headerValue))
                        {
                            throw new CheckerException("Obrotro auth challenge not found. Store misconfigured?");
                        }

                        // Handle auth, which may result in another 401 challenge with new information.
                        response = HandleAuthChallenge(headerValue, request.Url);
                        break;

                    default:
                        throw new CheckerException("Unexpected http code: " + response.HttpCode.ToString());
                }
            }
        }

        private List<string> ParseAuthMethodsFromChoicesResponse(Http.HttpResponse response)
        {
            return Utils.GetNodesFromXml(response.Body, "//ns:requesttokenchoices/ns:choices/ns:choice/ns:protocol");
        }

        private Http.HttpResponse HandleAuthChallenge(string authHeader, Uri url) {
            Obrotro.DeliveryServices.ClientAuth.ObrotroAuthChallenge challenge = Obrotro.DeliveryServices.ClientAuth.ObrotroAuthChallenge.Parse(authHeader, url);

            var request = Dependencies.Http.BuildRequest();
            request.Method = "POST";
            // Only the first location from the challenge is used; it throws if the challenge lists
            // none.
            request.Url = new Uri(challenge.Locations[0]);
            request.ContentType = "application/vnd.obrotro.requesttoken+xml";
            request.Accept = "application/vnd.obrotro.requesttokenresponse+xml, application/vnd.obrotro.requesttokenchoices+xml";
            request.Body = $@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""no"" ?>
<requesttoken xmlns=""http://obrotro.com/delivery-services/1-0/auth/requesttoken"">
  <for-service>{challenge.Realm}</for-service>
  <for-service-url>{challenge.ServiceRootHint}</for-service-url>
  <reqtokentemplate></reqtokentemplate>
  <requested-lifetime>0.01:00:00</requested-lifetime>
</requesttoken>";

            return request.GetResponse();
        }

        public bool IsPassthroughAllowed()
        {
            return Utils.IsIwaEnabled(url);
        }
    }
}
