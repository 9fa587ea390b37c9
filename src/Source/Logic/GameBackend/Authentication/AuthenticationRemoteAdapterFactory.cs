namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    /// <summary>
    /// Factory for concrete instances of Authentication adapters.
    /// </summary>
    internal static class AuthenticationRemoteAdapterFactory
    {
        /// <summary>
        /// Gets an instance of the given Authentication adapter type.
        /// </summary>
        /// <param name="type">type of the authentication adapter</param>
        /// <returns>instance of the given Authentication adapter type or the mock adapter if a non-existing type is provided</returns>
        public static IAuthenticationRemoteAdapter GetAuthenticationAdapter(string type = null)
        {
            // The match is exact and case-sensitive. Null, "Mock" or any other value falls through
            // to the mock adapter, and that choice is logged.
            if ("Gamesparks" == type)
            {
                return new GameSparksAuthenticationRemoteAdapter();
            }

            GameBackendService.LogMock("[AuthenticationRemoteAdapterFactory] Using the mock adapter for authentication.");
            return new MockAuthenticationRemoteAdapter();
        }
    }
}
