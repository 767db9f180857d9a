namespace BravaRex.Common
{
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Turns objects into XML text and back, as service information values carry them.
    /// </summary>
    public static class XmlSerializationHelper
    {
        /// <summary>
        /// Writes an object as XML text.
        /// </summary>
        /// <typeparam name="T">The object's type.</typeparam>
        /// <param name="value">The object.</param>
        /// <returns>The XML text.</returns>
        public static string SerializeObject<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads an object from XML text; throws when the text is not such an object.
        /// </summary>
        /// <typeparam name="T">The object's type.</typeparam>
        /// <param name="xml">The XML text.</param>
        /// <returns>The object.</returns>
        public static T DeserializeObject<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
