namespace lorvoRa.bradelor
{
    /// <summary>
    /// Provides access to data of the running application
    /// </summary>
    public partial class AbacusService
    {
        /// <summary>
        /// Retrieves the language id of the current language as string
        /// </summary>
        public unsafe static string LanguageIdAsString()
        {
            // Passes the result of Module1.afgg straight to Module1.npc; nothing is cached.
            return Module1.npc(Module1.afgg());
        }
    }
}
