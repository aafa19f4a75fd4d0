/*
 * Tests that drive the booking calls through a HostedCoordinator living in a separate ASP.NET
 * application domain: each helper builds a request object, serializes it with Core.Common, passes
 * the XML string across and deserializes the string that comes back. The static Hosted instance,
 * the TwoNights stay and the files under WebRoot (Audit.log, the saved hotel lists) are shared by
 * every fact. PRICE depends on an earlier search having saved its hotel list under the same
 * TraceId, which SearchedPriceRQ arranges before returning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Hosting;
using System.Xml.Linq;
using HotelBookingEngine;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The five jobs through a new Coordinator per call (HostedCoordinator), against the suppliers'
    /// stand-ins and the static-data database that run.sh loads.
    /// </summary>
    public class CoordinatorTests
    {
        /// <summary>
        /// The hosted application is rooted one folder above the test binaries, so its App_Data and
        /// StaticData files are read from here and not from the test's own base directory.
        /// </summary>
        private static readonly string WebRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        /// <summary>
        /// Created once, when the class is first used, and reused by every fact; bookings and saved
        /// files therefore carry over between facts.
        /// </summary>
        private static readonly HostedCoordinator Hosted = (HostedCoordinator)ApplicationHost.CreateApplicationHost(typeof(HostedCoordinator), "/", WebRoot);
        private static readonly StayDateRange TwoNights = new StayDateRange { Start = DateTime.Today.AddDays(10), End = DateTime.Today.AddDays(12) };

        private static HotelSearchRQ SearchRQ(string echoToken, string cityCode, decimal markup, params string[] suppliers)
        {
            return new HotelSearchRQ
            {
                EchoToken = echoToken,
                TraceId = Guid.NewGuid().ToString(),
                Markup = new List<AgentMarkup> { new AgentMarkup { MarkupPercentage = markup } },
                Agent = new Agent { AgentId = 7 },
                AgentSupplierMapping = suppliers.Select(code => new SupplierMapping { SupplierCode = code }).ToList(),
                GeneralInfo = new GeneralInfo { RequestedCurrency = "EUR" },
                Request = new HotelRequest
                {
                    HotelCity = new HotelCity { HotelBedsCode = cityCode, DOTWCode = "364" },
                    StayDateRange = TwoNights
                }
            };
        }

        private static string ThreadSearch(HotelSearchRQ request)
        {
            // The answer may be a search response, a room response or an Error document, so it
            // stays a string here.
            return Hosted.ThreadSearch(Core.Common.Serialize(request));
        }

        private static HotelSearchRS Search(HotelSearchRQ request)
        {
            // Deserializing an Error document as HotelSearchRS throws, so use this only where
            // hotels are expected.
            return Core.Common.Deserialize<HotelSearchRS>(ThreadSearch(request));
        }

        private static Accommodation Twin(int sourceId)
        {
            return new Accommodation { SourceId = sourceId, HotelCode = "1001|HB-5501", RoomType = "Twin", StayDateRange = TwoNights };
        }

        private static HotelBookRS Book()
        {
            HotelBookRQ request = new HotelBookRQ { TraceId = "book", Accommodation = Twin(8), GeneralInfo = new GeneralInfo { RequestedCurrency = "EUR" } };
            return Core.Common.Deserialize<HotelBookRS>(Hosted.Book(Core.Common.Serialize(request)));
        }

        private static string Cancel(int sourceId, string reference)
        {
            HotelCancelRQRS request = new HotelCancelRQRS { TraceId = "cancel", SourceId = sourceId, BookingReference = reference };
            // Cancel echoes the request back, so its Status field carries the outcome.
            return Core.Common.Deserialize<HotelCancelRQRS>(Hosted.Cancel(Core.Common.Serialize(request))).Status;
        }

        private static CheckRatesRS CheckRates(decimal markup, int agentId)
        {
            return Core.Common.Deserialize<CheckRatesRS>(CheckRates(8, markup, agentId));
        }

        /// <summary>
        /// Returns the raw string so a supplier that answers "" can be checked without Deserialize
        /// throwing on it.
        /// </summary>
        private static string CheckRates(int sourceId, decimal markup, int agentId)
        {
            CheckRatesRQ request = new CheckRatesRQ
            {
                TraceId = "rates",
                Accommodation = Twin(sourceId),
                Markup = new List<AgentMarkup> { new AgentMarkup { MarkupPercentage = markup } },
                Agent = new Agent { AgentId = agentId },
                GeneralInfo = new GeneralInfo { RequestedCurrency = "EUR" }
            };
            return Hosted.CheckRates(Core.Common.Serialize(request));
        }

        [Fact]
        public void Search_merges_two_suppliers_groups_by_name_and_marks_up()
        {
            // Palm Bay's 253.00 is DOTW's 230 (115 × 2 nights) raised by the 10 percent markup:
            // 230 × 1.10 = 253.00.
            HotelSearchRS response = Search(SearchRQ("SEARCH", "DXB", 10, "HBS", "DOW"));

            // Pictures first, then by total; Palm Bay is kept once, at DOTW's cheaper total.
            Assert.Equal(new[] { "Marina Towers", "Palm Bay Hotel", "Creek Inn" }, response.HotelStays.Select(h => h.BasicPropertyInfo.HotelName));
            HotelStay palmBay = response.HotelStays[1];
            Assert.Equal(16, palmBay.SourceId);
            Assert.Equal("1001|DW-88", palmBay.BasicPropertyInfo.HotelCode);
            Assert.Equal(230m, palmBay.OriginalAmount);
            Assert.Equal(253.00m, palmBay.TotalAmount);
            Assert.Equal("10", palmBay.MarkupRule);
            Assert.Equal("EUR", response.Currency);
            // Gym belonged only to the Hotelbeds copy of Palm Bay, which grouping dropped.
            Assert.Equal(new[] { "Beach", "Parking", "Pool", "Spa", "Wifi" }, response.Filter.BasicAmenities.Split(',').OrderBy(a => a));
        }

        [Fact]
        public void Search_for_all_suppliers_keeps_every_copy_of_a_hotel()
        {
            HotelSearchRQ request = SearchRQ("SEARCH", "DXB", 0, "HBS", "DOW");
            // With AllSupplier set nothing is grouped, so both copies of hotel 1001 stay; the
            // markup here is 0, which is why every TotalAmount equals its OriginalAmount.
            request.Request.AllSupplier = true;

            HotelSearchRS response = Search(request);

            Assert.Equal(new[] { "1003|DW-91", "1001|DW-88", "1001|HB-5501", "1002|HB-5502" }, response.HotelStays.Select(h => h.BasicPropertyInfo.HotelCode));
            Assert.Equal(response.HotelStays.Select(h => h.OriginalAmount), response.HotelStays.Select(h => h.TotalAmount));
        }

        [Fact]
        public void Search_with_no_hotel_answers_no_record_found()
        {
            // The no-result answer has a Message element and is not a HotelSearchRS, so it is
            // parsed as plain XML.
            string result = ThreadSearch(SearchRQ("SEARCH", "NOWHERE", 0, "HBS"));

            Assert.Equal("No Record Found!", XElement.Parse(result).Element("Message").Value);
        }

        [Fact]
        public void Search_logs_an_unknown_supplier_and_answers_from_the_others()
        {
            HotelSearchRQ request = SearchRQ("SEARCH", "DXB", 0, "XYZ", "HBS");
            Stopwatch watch = Stopwatch.StartNew();

            HotelSearchRS response = Search(request);

            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "the unknown supplier's worker must still signal");
            // Only the two Hotelbeds hotels in DXB are listed; the unknown code adds none.
            Assert.Equal(new[] { 8, 8 }, response.HotelStays.Select(h => h.SourceId));
            string log = File.ReadAllText(Path.Combine(WebRoot, "App_Data", "Audit.log"));
            // Audit.Add joins time, trace id, event type, supplier, message and detail with tabs;
            // the supplier field is empty here, which gives the two adjacent tabs.
            Assert.Contains(request.TraceId + "\tException\t\tNo Supplier Found XYZ", log);
        }

        /// <summary>
        /// A PRICE request for Palm Bay Hotel under the TraceId of a search that listed it.
        /// </summary>
        private static HotelSearchRQ SearchedPriceRQ()
        {
            HotelSearchRQ search = SearchRQ("SEARCH", "DXB", 10, "HBS", "DOW");
            Search(search);
            // The search saves its hotel list without waiting; PRICE reads it under the same TraceId.
            string saved = Path.Combine(WebRoot, "StaticData", "Temp", "HotelXml", "AllSupplier", "RS_" + search.TraceId + ".xml");
            // Polls every 50 ms for about five seconds, and needs the closing root tag too so a
            // half-written file is not taken; after the last try it goes on anyway.
            for (int i = 0; i < 100 && !(File.Exists(saved) && File.ReadAllText(saved).EndsWith("</ArrayOfAllSupplier>")); i++)
                Thread.Sleep(50);
            HotelSearchRQ price = SearchRQ("PRICE", "DXB", 10, "HBS", "DOW");
            // The shared TraceId is how PRICE finds the list the search saved.
            price.TraceId = search.TraceId;
            // GT hotel 1001 as Hotelbeds lists it; the merge still takes rooms from DOTW's copy of
            // the same hotel.
            price.Request.HotelRef = new HotelRef { HotelId = "1001|HB-5501" };
            return price;
        }

        [Fact]
        public void Price_merges_the_rooms_of_every_supplier_that_listed_the_hotel()
        {
            HotelSearchRQ price = SearchedPriceRQ();

            HotelRoomRS rooms = Core.Common.Deserialize<HotelRoomRS>(ThreadSearch(price));

            // Each room type once, at its cheapest supplier's price with the markup.
            Assert.Equal(new[] { "Deluxe Double", "Twin", "Suite" }, rooms.RoomTypes.Select(r => r.RoomType));
            // Each total is the original times 1.10: 230 → 253.00, 271 → 298.10, 600 → 660.00. The
            // first-night penalty below is 115 × 1.10 = 126.50, while the no-show penalty stays at
            // the full 230.
            Assert.Equal(new[] { 253.00m, 298.10m, 660.00m }, rooms.RoomTypes.Select(r => r.TotalPrice));
            Assert.Equal(new[] { 230m, 271m, 600m }, rooms.RoomTypes.Select(r => r.OriginalAmount));
            // Only the first-night penalty is marked up, not the no-show one.
            Assert.Equal(new[] { 126.50m, 230m }, rooms.RoomTypes[0].CancelPolicies.CancelPenalties.Select(p => p.AmountPercent.Amount));
            // Images and times come from the static-data database.
            Assert.Equal(new[] { "https://img.example.com/gt/1001-lobby.jpg", "https://img.example.com/gt/1001-pool.jpg" }, rooms.Images.Select(i => i.Url));
            // Columns 1 and 2 of the hotel's row in hotel_static_data.
            Assert.Equal("15:00", rooms.CheckInTime);
            Assert.Equal("12:00", rooms.CheckOutTime);
            Assert.Equal("EUR", rooms.Currency);
        }

        [Fact]
        public void Price_under_an_unknown_trace_answers_an_error()
        {
            // The fresh TraceId from SearchRQ names no saved hotel list.
            HotelSearchRQ price = SearchRQ("PRICE", "DXB", 0, "HBS");
            price.Request.HotelRef = new HotelRef { HotelId = "1001|HB-5501" };

            string result = ThreadSearch(price);

            // SerializeError puts the trace id in its TraceId element, which is how an error
            // answer is recognised here.
            Assert.Equal(price.TraceId, XElement.Parse(result).Element("TraceId").Value);
        }

        [Fact]
        public void Price_answers_an_error_at_once_when_every_supplier_merge_fails()
        {
            HotelSearchRQ price = SearchedPriceRQ();
            // With no currency to set, each supplier's merge throws.
            price.GeneralInfo = null;
            Stopwatch watch = Stopwatch.StartNew();

            string result = ThreadSearch(price);

            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "a worker whose merge fails must still signal");
            Assert.Equal(price.TraceId, XElement.Parse(result).Element("TraceId").Value);
        }

        [Fact]
        public void CheckRates_prices_the_room_for_the_stay()
        {
            // Markup 0 leaves the total at 135.50 × 2; the amount is written with the invariant
            // culture, hence the dot.
            CheckRatesRS rates = CheckRates(0, 7);

            Assert.Equal("271.00", rates.TotalAmount);
            Assert.Equal("EUR", rates.Currency);
        }

        [Fact]
        public void CheckRates_marks_up_the_total_and_first_night_penalty_but_not_for_agent_1083()
        {
            CheckRatesRS marked = CheckRates(10, 7);
            CheckRatesRS agent1083 = CheckRates(10, 1083);

            // 271.00 × 1.10 = 298.10 and 135.50 × 1.10 = 149.05; the no-show penalty stays at
            // 271.00.
            Assert.Equal("298.10", marked.TotalAmount);
            Assert.Equal(new[] { 149.05m, 271.00m }, marked.CancelPolicies.CancelPenalties.Select(p => p.AmountPercent.Amount));
            Assert.Equal("271.00", agent1083.TotalAmount);
            Assert.Equal(new[] { 135.50m, 271.00m }, agent1083.CancelPolicies.CancelPenalties.Select(p => p.AmountPercent.Amount));
        }

        [Fact]
        public void CheckRates_at_a_supplier_without_check_rates_answers_empty()
        {
            // Miki (SourceId 1) has no CheckRates case: nothing is called, and "" comes back.
            Assert.Equal("", CheckRates(1, 10, 7));
        }

        [Fact]
        public void Book_confirms_the_room_under_a_new_reference()
        {
            HotelBookRS booking = Book();

            Assert.Equal("Confirmed", booking.Status);
            Assert.StartsWith("HBS-", booking.BookingReference);
            Assert.Equal(271.00m, booking.TotalAmount);
            // Each booking gets a new Guid-based reference and stays live in the hosted domain's
            // memory.
            Assert.NotEqual(booking.BookingReference, Book().BookingReference);
        }

        [Fact]
        public void Cancel_cancels_a_live_booking_once_and_only_at_its_supplier()
        {
            string reference = Book().BookingReference;

            Assert.Equal("NotCancelled", Cancel(16, reference));
            Assert.Equal("Cancelled", Cancel(8, reference));
            // The first successful cancel removed the booking, so a repeat finds nothing; the
            // order of these three calls matters.
            Assert.Equal("NotCancelled", Cancel(8, reference));
        }

        [Fact]
        public void DeleteFiles_removes_the_temp_files_last_accessed_before_today()
        {
            // DeleteFiles is called in the test's own domain, so it works under this base
            // directory, not under WebRoot.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StaticData", "Temp", "HotelXml", "AllSupplier");
            Directory.CreateDirectory(folder);
            string old = Path.Combine(folder, "old.xml"), fresh = Path.Combine(folder, "fresh.xml");
            File.WriteAllText(old, "<x/>");
            File.WriteAllText(fresh, "<x/>");
            // One second before midnight dates the file yesterday, so it counts as accessed before
            // today; the fresh file keeps today's access time.
            File.SetLastAccessTime(old, DateTime.Today.AddSeconds(-1));

            // Clears every file under StaticData/Temp last accessed before today, not only the two
            // written here.
            DeleteFile.DeleteFiles();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(fresh));
        }
    }
}
