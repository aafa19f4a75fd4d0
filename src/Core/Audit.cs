using System;
using System.IO;
using System.Xml.Linq;

namespace Core
{
    public enum EventType
    {
        Exception
    }

    /// <summary>
    /// The saved XML of the calls and the audit log, both kept in files of the application folder.
    /// </summary>
    public static class Audit
    {
        private static readonly object _logLock = new object();

        private static string XmlFile(string name, string subFolder)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StaticData", "Temp", "HotelXml", subFolder, name + ".xml");
        }

        /// <summary>
        /// Writes the XML to StaticData/Temp/HotelXml/[subFolder/]name.xml, replacing what was there.
        /// </summary>
        public static void SaveXml(string name, string xml, string subFolder)
        {
            string file = XmlFile(name, subFolder);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, xml);
        }

        /// <summary>
        /// The XML that SaveXml wrote under that name, or "" when there is none.
        /// </summary>
        public static string FetchHotelXml(string name, string subFolder)
        {
            string file = XmlFile(name, subFolder);
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }

        /// <summary>
        /// The error document that a call answers with in place of its response.
        /// </summary>
        public static string SerializeError(string message, string traceId)
        {
            return new XElement("Error", new XElement("TraceId", traceId), new XElement("Message", message)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Appends one entry to App_Data/Audit.log: time, trace id, event type, supplier, message and detail.
        /// </summary>
        public static void Add(string traceId, string eventType, string message, string detail, string supplier)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Audit.log");
            lock (_logLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, string.Join("\t", DateTime.Now.ToString("s"), traceId, eventType, supplier, message, detail) + Environment.NewLine);
            }
        }
    }
}
