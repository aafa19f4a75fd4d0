using System.IO;
using System.Web;
using System.Xml.Linq;

using HotelBookingEngine;

namespace HotelCoordinator
{
    /// <summary>
    /// The entry that ASP.NET calls (registered in Web.config). It takes the posted request XML,
    /// picks the call by its root element and answers with the XML that a new Coordinator returns.
    /// </summary>
    public class HotelService : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            string xml = new StreamReader(context.Request.InputStream).ReadToEnd();
            string root = XDocument.Parse(xml).Root.Name.LocalName;
            string result;
            switch (root)
            {
                case "HotelSearchRQ":
                    HotelSearchRQ search = Core.Common.Deserialize<HotelSearchRQ>(xml);
                    search.context = context;
                    result = new Coordinator().ThreadSearch(search);
                    break;
                case "CheckRatesRQ":
                    result = new Coordinator().CheckRates(Core.Common.Deserialize<CheckRatesRQ>(xml));
                    break;
                case "HotelBookRQ":
                    result = new Coordinator().Book(Core.Common.Deserialize<HotelBookRQ>(xml));
                    break;
                case "HotelCancelRQRS":
                    result = new Coordinator().Cancel(Core.Common.Deserialize<HotelCancelRQRS>(xml));
                    break;
                default:
                    result = Core.Audit.SerializeError("Unknown request " + root, string.Empty);
                    break;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.Write(result);
        }
    }
}
