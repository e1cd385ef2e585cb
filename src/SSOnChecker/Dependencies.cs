namespace SSOnChecker
{
    /// <summary>
    /// Stores all dependencies that can be changed depending on needs.
    /// Ex. mock dependencies for unit testing.
    /// </summary>
    public static class Dependencies
    {
        /// <summary>
        /// Gets or sets factory for http request objects.
        /// </summary>
        public static IHttpRequestFactory Http;

        /// <summary>
        /// Gets or sets Registry reader.
        /// </summary>
        public static IRegistryReader Registry;

        /// <summary>
        /// Initializes static properties of the class
        /// </summary>
        static Dependencies()
        {
            ResetToDefaults();
        }

        /// <summary>
        /// Resets the dependencies to defaults from external values that might have been set during mock.
        /// </summary>
        public static void ResetToDefaults()
        {
            Dependencies.Registry = new RegistryReader();
            Dependencies.Http = new HttpRequestFactory();
        }
    }
}
