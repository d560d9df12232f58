using System;

namespace ZenviRio
{
    /// <summary>
    /// Class SettingEntry.
    /// </summary>
    public class SettingEntry
    {
#region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingEntry"/> class.
        /// </summary>
        public SettingEntry()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingEntry" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="category">The category.</param>
        /// <param name="value">The value.</param>
        /// <param name="dateValue">The date value.</param>
        public SettingEntry(string key, string category, string value, DateTime? dateValue)
        {
            this.key = key;
            this.category = category;
            this.value = value;
            this.dateValue = dateValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingEntry" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public SettingEntry(string key, string value)
        {
            // Category stays null. The XML store keeps null apart from an empty category, while
            // the registry store writes null as empty.
            this.key = key;
            this.value = value;
        }
#endregion
#region Fields
        /// <summary>
        /// XmlSerializer stores entries through the public read/write properties and the
        /// parameterless constructor. A property without a setter would not reach the XML file.
        /// </summary>
        private int? id;
        private string key;
        private string category;
        private string value;
        private DateTime? dateValue;
#endregion
#region Properties
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public int? Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        public string Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Gets or sets the date value.
        /// </summary>
        public DateTime? DateValue
        {
            get
            {
                return dateValue;
            }
            set
            {
                dateValue = value;
            }
        }
#endregion
#region Methods
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return "[" + Key + ", " + Category + ", " + Value + ", " + dateValue + "]";
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="T:System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Equal when the hash codes match, so only Key counts; Category, Value and DateValue
            // are ignored. List.Find with Equals, Remove and IndexOf follow this rule.
            return obj != null && GetHashCode() == obj.GetHashCode();
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </returns>
        public override int GetHashCode()
        {
            // A null Key hashes to 0.
            return this.Key != null ? this.Key.GetHashCode() : 0;
        }
#endregion
    }
}
