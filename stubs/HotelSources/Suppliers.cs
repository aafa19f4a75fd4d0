// Stand-ins for the hotel suppliers. Each class here talks, in the real program, to one commercial
// supplier's own API; those can't be reached from here. These plain stand-ins answer the same
// calls from the small inventory in stubs/inventory.xml (hotels per supplier and city, with a
// nightly rate per room), computing totals from the request's stay and keeping bookings in memory.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using HotelBookingEngine;

namespace HotelSources
{
    public abstract class StandInSupplier
    {
        private static readonly XElement Inventory = XElement.Load(typeof(StandInSupplier).Assembly.GetManifestResourceStream("HotelSources.inventory.xml"));
        // Live bookings, keyed "supplier code|booking reference".
        private static readonly ConcurrentDictionary<string, bool> Bookings = new ConcurrentDictionary<string, bool>();

        private readonly string _code;
        private readonly int _sourceId;
        private readonly Func<HotelCity, string> _cityCode;

        protected StandInSupplier(string code, int sourceId, Func<HotelCity, string> cityCode)
        {
            _code = code;
            _sourceId = sourceId;
            _cityCode = cityCode;
        }

        /// <summary>
        /// This supplier's hotel for a code, given with or without the "GTHotelId|" part.
        /// </summary>
        private XElement Hotel(string hotelCode)
        {
            string code = hotelCode.Split('|').Last();
            return Inventory.Elements("Hotel").FirstOrDefault(h => (string)h.Attribute("Supplier") == _code && (string)h.Attribute("Code") == code);
        }

        private static int Nights(StayDateRange stay)
        {
            return (stay.End.Date - stay.Start.Date).Days;
        }

        /// <summary>
        /// A first-night penalty on cancellation and the whole stay on no-show.
        /// </summary>
        private static CancelPolicies Policies(decimal rate, int nights)
        {
            return new CancelPolicies
            {
                CancelPenalties = new[]
                {
                    new CancelPenalty { AmountPercent = new AmountPercent { BasisType = AmountPercentTypeBasisType.FirstNightAmount, Amount = rate } },
                    new CancelPenalty { AmountPercent = new AmountPercent { BasisType = AmountPercentTypeBasisType.FullStay, Amount = rate * nights } }
                }
            };
        }

        private XElement Room(Accommodation accommodation)
        {
            return Hotel(accommodation.HotelCode)?.Elements("Room").FirstOrDefault(r => (string)r.Attribute("Type") == accommodation.RoomType);
        }

        /// <summary>
        /// Adds this supplier's hotels in the request's city (when HotelRef is set, only the hotel
        /// with that code or GT id), each at its cheapest room's total, and their facilities to the
        /// amenities filter.
        /// </summary>
        public void Search(HotelSearchRQ request, ref HotelSearchRS response)
        {
            string city = _cityCode(request.Request.HotelCity);
            string hotelId = request.Request.HotelRef?.HotelId;
            XElement requested = string.IsNullOrEmpty(hotelId) ? null : Hotel(hotelId);
            int nights = Nights(request.Request.StayDateRange);
            foreach (XElement hotel in Inventory.Elements("Hotel").Where(h => (string)h.Attribute("Supplier") == _code && (string)h.Attribute("City") == city
                && (string.IsNullOrEmpty(hotelId) || h == requested || hotelId.Split('|')[0] == (string)h.Attribute("GTHotelId"))))
            {
                HotelStay stay = new HotelStay
                {
                    SourceId = _sourceId,
                    TotalAmount = hotel.Elements("Room").Min(r => (decimal)r.Attribute("Rate")) * nights,
                    BasicPropertyInfo = new BasicPropertyInfo
                    {
                        HotelCode = (string)hotel.Attribute("GTHotelId") + "|" + (string)hotel.Attribute("Code"),
                        HotelName = (string)hotel.Attribute("Name"),
                        StarRating = (string)hotel.Attribute("Stars"),
                        HotelPictures = (string)hotel.Attribute("Pictures"),
                        HotelFacility = (string)hotel.Attribute("Facilities")
                    }
                };
                lock (response)
                {
                    response.HotelStays.Add(stay);
                    response.Filter.BasicAmenities += (response.Filter.BasicAmenities == "" ? "" : ",") + stay.BasicPropertyInfo.HotelFacility;
                }
            }
        }

        /// <summary>
        /// The hotel's rooms with their totals for the stay, serialized as a HotelRoomRS; "" for a
        /// hotel this supplier doesn't have.
        /// </summary>
        public string Price(HotelSearchRQ request, string hotelCode)
        {
            XElement hotel = Hotel(hotelCode);
            if (hotel == null)
                return string.Empty;
            int nights = Nights(request.Request.StayDateRange);
            HotelRoomRS rooms = new HotelRoomRS
            {
                HotelCode = (string)hotel.Attribute("Code"),
                HotelName = (string)hotel.Attribute("Name"),
                StarRating = (string)hotel.Attribute("Stars"),
                SourceId = _sourceId,
                TimeStamp = DateTime.Now,
                Facilities = ((string)hotel.Attribute("Facilities")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(),
                Images = ((string)hotel.Attribute("Pictures")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(url => new Image { Url = url }).ToArray(),
                RoomTypes = hotel.Elements("Room").Select(r => new RoomsType
                {
                    RoomType = (string)r.Attribute("Type"),
                    BoardBasis = (string)r.Attribute("Board"),
                    Offer = string.Empty,
                    TotalPrice = (decimal)r.Attribute("Rate") * nights,
                    CnxPolicy = "First night charged on cancellation, the whole stay on no-show",
                    CancelPolicies = Policies((decimal)r.Attribute("Rate"), nights)
                }).ToArray()
            };
            return Core.Common.Serialize(rooms);
        }

        /// <summary>
        /// The room's total for the stay and its penalties; TotalAmount "" when the room isn't had.
        /// </summary>
        public string CheckRates(CheckRatesRQ request)
        {
            XElement room = Room(request.Accommodation);
            CheckRatesRS rates = new CheckRatesRS { TotalAmount = string.Empty };
            if (room != null)
            {
                int nights = Nights(request.Accommodation.StayDateRange);
                rates.TotalAmount = ((decimal)room.Attribute("Rate") * nights).ToString(CultureInfo.InvariantCulture);
                rates.CancelPolicies = Policies((decimal)room.Attribute("Rate"), nights);
            }
            return Core.Common.Serialize(rates);
        }

        /// <summary>
        /// Books the room under a new reference, Status Confirmed; Failed when the room isn't had.
        /// </summary>
        public string Book(HotelBookRQ request)
        {
            XElement room = Room(request.Accommodation);
            HotelBookRS booking = new HotelBookRS { Status = "Failed" };
            if (room != null)
            {
                int nights = Nights(request.Accommodation.StayDateRange);
                booking.BookingReference = _code + "-" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
                booking.Status = "Confirmed";
                booking.TotalAmount = (decimal)room.Attribute("Rate") * nights;
                booking.CancelPolicies = Policies((decimal)room.Attribute("Rate"), nights);
                Bookings[_code + "|" + booking.BookingReference] = true;
            }
            return Core.Common.Serialize(booking);
        }

        /// <summary>
        /// The request back with Status Cancelled when it names a live booking of this supplier,
        /// else NotCancelled.
        /// </summary>
        public string CancelBookingRQRS(HotelCancelRQRS request)
        {
            bool live;
            request.Status = Bookings.TryRemove(_code + "|" + request.BookingReference, out live) ? "Cancelled" : "NotCancelled";
            return Core.Common.Serialize(request);
        }
    }

    public class Miki : StandInSupplier { public Miki() : base("MIK", 1, c => c.MikiCode) { } }
    public class WHL : StandInSupplier { public WHL() : base("WHL", 4, c => c.WhlCode) { } }
    public class ASA : StandInSupplier { public ASA() : base("ASA", 5, c => c.ASACode) { } }
    public class Abreu : StandInSupplier { public Abreu() : base("ABR", 6, c => c.AbreuCode) { } }
    public class Travco : StandInSupplier { public Travco() : base("TRV", 7, c => c.TravcoCode) { } }
    public class Hotelbeds : StandInSupplier { public Hotelbeds() : base("HBS", 8, c => c.HotelBedsCode) { } }
    public class Travellenda : StandInSupplier { public Travellenda() : base("LAN", 12, c => c.TravellandaCode) { } }
    public class W2M : StandInSupplier { public W2M() : base("W2M", 15, c => c.W2MCode) { } }
    public class DOTW : StandInSupplier { public DOTW() : base("DOW", 16, c => c.DOTWCode) { } }
    public class WebbedsSunHotels : StandInSupplier { public WebbedsSunHotels() : base("WBS", 27, c => c.WebBedsCode) { } }
    public class Restel : StandInSupplier { public Restel() : base("RST", 34, c => c.RestelCode) { } }
    public class TotalStay : StandInSupplier { public TotalStay() : base("TOT", 39, c => c.TotalStayCode) { } }
    public class SerhsTourism : StandInSupplier { public SerhsTourism() : base("SER", 40, c => c.SerhsTourismCode) { } }
    public class HotelsPro : StandInSupplier { public HotelsPro() : base("PRO", 45, c => c.HotelsProCode) { } }
    public class Olympia : StandInSupplier { public Olympia() : base("OLM", 51, c => c.OlympiaCode) { } }
    public class RateHawk : StandInSupplier { public RateHawk() : base("RHK", 63, c => c.RateHawkCode) { } }
    public class Infinite : StandInSupplier { public Infinite() : base("INF", 75, c => c.GoglobalTravelCode) { } }
    public class GoGlobalTravel : StandInSupplier { public GoGlobalTravel() : base("GGT", 83, c => c.GoglobalTravelCode) { } }
    public class Paximum : StandInSupplier { public Paximum() : base("PXM", 84, c => c.PaximumCode) { } }
    public class Yalago : StandInSupplier { public Yalago() : base("YAL", 89, c => c.YalagoCode) { } }
    public class Darina : StandInSupplier { public Darina() : base("DRN", 93, c => c.DarinaCode) { } }
    public class Veturis : StandInSupplier { public Veturis() : base("VET", 94, c => c.VeturisCode) { } }
    public class SmyRooms : StandInSupplier { public SmyRooms() : base("SMY", 95, c => c.SmyRoomsCode) { } }
}
