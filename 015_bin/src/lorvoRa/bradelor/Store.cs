namespace lorvoRa.bradelor
{
    /// <summary>
    /// Represents a store
    /// </summary>
    public class Store
    {
        public int Id; // Id = -1 means: Id is not set
        public string Name;
        /// <summary>
        /// true if the store is the HQ store
        /// </summary>
        public bool IsHQ;
        /// <summary>
        /// true if the store is the current (local) store
        /// </summary>
        public bool IsLocal;
        /// <summary>
        /// true if the store is a (period related) dependent store
        /// </summary>
        public bool IsDependent;
        /// <summary>
        /// The store name with a prefix of its id
        /// </summary>
        public string NameWithIdPrefix;
        public Store()
        {
            Id = -1;
            Name = "";
            // A new store counts as the HQ store until a caller clears this.
            IsHQ = true;
            IsLocal = false;
            // NameWithIdPrefix is not set here and stays null.
            IsDependent = false;
        }
    }
}
