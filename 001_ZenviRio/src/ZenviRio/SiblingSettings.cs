namespace ZenviRio
{
    /// <summary>
    /// Settings shared with the sibling programs, stored by key without a category.
    /// </summary>
    public class SiblingSettings
    {
#region Fields
        private SettingsKeeper keeper;
#endregion
#region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SiblingSettings"/> class.
        /// </summary>
        /// <param name="keeper">The keeper whose store holds the settings.</param>
        internal SiblingSettings(SettingsKeeper keeper)
        {
            this.keeper = keeper;
        }
#endregion
#region Properties
        /// <summary>
        /// Gets the sibling setting stored under the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public SiblingSetting this[string key]
        {
            get { return new SiblingSetting(keeper, key); }
        }
#endregion
    }

    /// <summary>
    /// A single setting shared with the sibling programs.
    /// </summary>
    public class SiblingSetting
    {
#region Fields
        private SettingsKeeper keeper;
        private string key;
#endregion
#region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SiblingSetting"/> class.
        /// </summary>
        /// <param name="keeper">The keeper whose store holds the setting.</param>
        /// <param name="key">The key.</param>
        internal SiblingSetting(SettingsKeeper keeper, string key)
        {
            this.keeper = keeper;
            this.key = key;
        }
#endregion
#region Properties
        /// <summary>
        /// Gets or sets the value. Setting it stores the value at once.
        /// </summary>
        public string Value
        {
            get
            {
                return keeper.GetSiblingSetting(key);
            }
            set
            {
                keeper.SetEntry(key, value);
            }
        }
#endregion
    }
}
