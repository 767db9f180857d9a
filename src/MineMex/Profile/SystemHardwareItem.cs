using System;

namespace MineMex.Profile
{
    /// <summary>
    /// Container class for legacy system widgets retrieved from service info
    /// </summary>
    public class SystemHardwareItem
    {
        /// <summary>
        /// Non-parameterized constructor
        /// </summary>
        public SystemHardwareItem()
        {
        }

        /// <summary>
        /// Parameterized constructor to take in given values
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="category"></param>
        /// <param name="id"></param>
        public SystemHardwareItem(string name, string value, string category, string id)
        {
            // Values are stored as given; a null argument is kept as null.
            Name = name;
            Value = value;
            Category = category;
            Id = id;
        }

        /// <summary>
        /// Parameterized constructor to take in given values
        /// </summary>
        /// <param name="hardware"></param>
        public SystemHardwareItem(SystemHardwareItem hardware) : this(hardware?.Name ?? string.Empty, hardware?.Value ?? string.Empty, hardware?.Category ?? string.Empty, hardware?.Id ?? string.Empty)
        {
            // A null source gives empty strings and an empty ProfileId instead of throwing, so the
            // copy never has null fields.
            ProfileId = hardware?.ProfileId ?? Guid.Empty;
        }

        /// <summary>
        /// Gets or sets the name value.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value field.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets ProfileId associated with this hardware item
        /// </summary>
        public Guid ProfileId { get; set; }
    }
}
