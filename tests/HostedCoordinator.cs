using System;
using HotelBookingEngine;
using HotelCoordinator;

namespace Backend.Tests
{
    /// <summary>
    /// Runs each call on a new Coordinator inside an ASP.NET application hosted on tests/ (its
    /// Web.config and bin/), as the web host runs it. Outside such an application, Mono's
    /// ConfigurationManager stops reading the connection strings once PRICE touches HostingEnvironment.
    /// </summary>
    public class HostedCoordinator : MarshalByRefObject
    {
        public string ThreadSearch(string request)
        {
            return new Coordinator().ThreadSearch(Core.Common.Deserialize<HotelSearchRQ>(request));
        }

        public string CheckRates(string request)
        {
            return new Coordinator().CheckRates(Core.Common.Deserialize<CheckRatesRQ>(request));
        }

        public string Book(string request)
        {
            return new Coordinator().Book(Core.Common.Deserialize<HotelBookRQ>(request));
        }

        public string Cancel(string request)
        {
            return new Coordinator().Cancel(Core.Common.Deserialize<HotelCancelRQRS>(request));
        }
    }
}
