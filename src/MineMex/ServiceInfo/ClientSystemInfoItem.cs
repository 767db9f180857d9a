/*
 * Holds one row of system information: its category, id, display name, value, description,
 * instance number and ordering value.
 */
namespace MineMex.ServiceInfo
{
    public class ClientSystemInfoItem
    {
        public ClientSystemInfoItem(string category, string id, string name, string value, string description, int instanceId, int order)
        {
            Name = name;
            Id = id;
            // An empty value becomes "Not Reported", while null is kept as null.
            Value = (value == string.Empty) ? "Not Reported" : value;
            Category = category;
            Description = description;
            InstanceId = instanceId;
            Order = order;
        }

        public string Name { get; set; }

        public string Id { get; set; }

        public string Value { get; set; }

        public string Category { get; set; }

        public string Description { get; set; }

        public int InstanceId { get; set; }

        public int Order { get; set; }
    }
}
