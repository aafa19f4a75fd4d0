using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Core
{
    public static class Common
    {
        /// <summary>
        /// The object as XML text, with no XML declaration: the text is sent and stored as it is,
        /// so it names no encoding.
        /// </summary>
        public static string Serialize<T>(T obj)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
            return text.ToString();
        }

        /// <summary>
        /// Reads XML text back into a T. Text that is not such a document, "" among it, throws.
        /// </summary>
        public static T Deserialize<T>(string xml)
        {
            using (StringReader text = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(text);
        }
    }
}
