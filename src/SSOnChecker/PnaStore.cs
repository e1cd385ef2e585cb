using System;
using System.Collections.Generic;
using System.Net;
using SSOnChecker.Http;

namespace SSOnChecker
{
    /// <summary>
    /// Implementation of PNA store interface.
    /// </summary>
    public class PnaStore : IStore
    {
        private string name;
        private Uri url;
        /// <summary>
        /// Set once the methods are read, so a failed request or parse is tried again by the next
        /// call instead of leaving it an empty list.
        /// </summary>
        private bool hasDiscoveryRun = false;

        private List<string> discoveredMethods = new List<string>();

        /// <summary>
        /// Initializes a new instance of the PnaStore class.
        /// </summary>
        /// <param name="url">Url of the store</param>
        /// <param name="name">Name of the store</param>
        public PnaStore(string url, string name)
        {
            this.name = name;
            // Throws UriFormatException for a malformed or relative url.
            this.url = new Uri(url);
        }

        /// <summary>
        /// Gets or sets the name of the store.
        /// </summary>
        string IStore.Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets url link to the store.
        /// </summary>
        Uri IStore.Url
        {
            get
            {
                return this.url;
            }
        }

        /// <summary>
        /// Converts the value of current object to its equivalent string representation.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return String.Format("PNA name: '{0}', url: '{1}'. Auth methods: '{2}'", name, url, String.Join(", ", discoveredMethods.ToArray()));
        }

        /// <summary>
        /// Determines whether the client machine is PassThrough enabled or not.
        /// </summary>
        /// <returns>true if the machine is passthrough enabled, else false.</returns>
        public bool IsPassthroughEnabledOnServer()
        {
            this.DiscoverAvailableAuthMethods();

            // Case-sensitive match on the exact text "sson".
            return this.discoveredMethods.Contains("sson");
        }

        /// <summary>
        /// Gets auth methods discovered by PNA.
        /// </summary>
        /// <returns>List of methods.</returns>
        public List<string> GetAvailableAuthMethods()
        {
            this.DiscoverAvailableAuthMethods();
            // Returns the internal list itself, so callers that change it change the store's
            // state.
            return this.discoveredMethods;
        }

        /// <summary>
        /// Determines whether PassThrough authorization is allowed or not.
        /// </summary>
        /// <returns>true if allowed, else false.</returns>
        public bool IsPassthroughAllowed()
        {
            return Utils.IsIwaEnabled(this.url);
        }

        /// <summary>
        /// Discovers AUTH methods and adds them to discovered methods.
        /// </summary>
        private void DiscoverAvailableAuthMethods()
        {
            if (this.hasDiscoveryRun)
            {
                return;
            }

            IHttpRequest request = Dependencies.Http.BuildRequest();
            request.Url = this.url;

            var response = request.GetResponse();
            if (response.HttpCode != HttpStatusCode.OK)
            {
                // Any status other than 200, including redirects, is reported as a
                // CheckerException.
                throw new CheckerException("Returned unexpected Http code: {0}", response.HttpCode);
            }

            try
            {
                this.discoveredMethods = Utils.GetNodesFromXml(response.Body, "//PNAgent_Configuration/Logon/LogonMethod");
            }
            catch (Exception)
            {
                // Any parse failure is collapsed into one message, and the original exception is
                // dropped.
                throw new CheckerException("Could not parse config.xml");
            }

            this.hasDiscoveryRun = true;
        }
    }
}
