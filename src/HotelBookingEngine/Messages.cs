/*
 * Request and response messages that cross the web entry as XML. HotelService reads a posted
 * document into HotelSearchRQ, CheckRatesRQ, HotelBookRQ or HotelCancelRQRS according to its root
 * element, and answers are written from these same classes through Core.Common.Serialize. A search
 * gathers every supplier's hotels into one shared HotelSearchRS, while a price answers with one
 * HotelRoomRS per hotel. Check, book and cancel name the supplier by SourceId, and their responses
 * carry a total, a status or cancel penalties. Every member is a public get/set property, so
 * XmlSerializer can write and read each class as it stands.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HotelBookingEngine
{
    /// <summary>
    /// A search or price request. EchoToken picks the mode (SEARCH or PRICE), and TraceId links a
    /// PRICE to the hotel list its SEARCH saved.
    /// </summary>
    public class HotelSearchRQ
    {
        public string EchoToken { get; set; }
        public string TraceId { get; set; }
        public List<AgentMarkup> Markup { get; set; }
        public Agent Agent { get; set; }
        public List<SupplierMapping> AgentSupplierMapping { get; set; }
        public HotelRequest Request { get; set; }
        public GeneralInfo GeneralInfo { get; set; }
        /// <summary>
        /// The request's HttpContext, handed on to the pool threads. It is left out of the XML,
        /// because the request is serialized into the audit log.
        /// </summary>
        [XmlIgnore]
        public System.Web.HttpContext context { get; set; }
    }

    public class AgentMarkup
    {
        public decimal MarkupPercentage { get; set; }
    }

    public class Agent
    {
        public int AgentId { get; set; }
    }

    public class SupplierMapping
    {
        public string SupplierCode { get; set; }
    }

    public class GeneralInfo
    {
        public string RequestedCurrency { get; set; }
    }

    public class HotelRequest
    {
        public HotelRef HotelRef { get; set; }
        public HotelCity HotelCity { get; set; }
        public bool AllSupplier { get; set; }
        public StayDateRange StayDateRange { get; set; }
    }

    public class HotelRef
    {
        public string HotelId { get; set; }
    }

    public class StayDateRange
    {
        /// <summary>
        /// Nights counts calendar days between Start.Date and End.Date, so times of day are
        /// dropped: Start on the 10th at 14:00 and End on the 13th at 10:00 give 3 nights, and
        /// every total is a nightly rate times that count.
        /// </summary>
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    /// <summary>
    /// The city's code at each supplier. An empty code means the supplier is not searched there.
    /// </summary>
    public class HotelCity
    {
        public string MikiCode { get; set; }
        public string WhlCode { get; set; }
        public string AbreuCode { get; set; }
        public string HotelBedsCode { get; set; }
        public string TravellandaCode { get; set; }
        public string DOTWCode { get; set; }
        public string TotalStayCode { get; set; }
        public string SerhsTourismCode { get; set; }
        public string ASACode { get; set; }
        public string W2MCode { get; set; }
        public string RateHawkCode { get; set; }
        public string OlympiaCode { get; set; }
        public string PaximumCode { get; set; }
        public string DarinaCode { get; set; }
        public string GoglobalTravelCode { get; set; }
        public string HotelsProCode { get; set; }
        public string WebBedsCode { get; set; }
        public string TravcoCode { get; set; }
        public string RestelCode { get; set; }
        public string YalagoCode { get; set; }
        public string VeturisCode { get; set; }
        public string SmyRoomsCode { get; set; }
        public string CountryName { get; set; }
        public string RateHawkHC { get; set; }
    }

    public class HotelSearchRS
    {
        public string EchoToken { get; set; }
        public string TransactionIdentifier { get; set; }
        public string Currency { get; set; }
        public DateTime TimeStamp { get; set; }
        public Filter Filter { get; set; }
        public List<HotelStay> HotelStays { get; set; }
    }

    /// <summary>
    /// Comma lists that the front end offers as filters.
    /// </summary>
    public class Filter
    {
        public string HotelRating { get; set; }
        public string BasicAmenities { get; set; }
        public string BedType { get; set; }
        public string Meals { get; set; }
    }

    public class HotelStay
    {
        public decimal TotalAmount { get; set; }
        public decimal OriginalAmount { get; set; }
        public string MarkupRule { get; set; }
        public int SourceId { get; set; }
        public BasicPropertyInfo BasicPropertyInfo { get; set; }
    }

    /// <summary>
    /// HotelCode is "GTHotelId|supplier's hotel code"; pictures and facilities are comma lists.
    /// </summary>
    public class BasicPropertyInfo
    {
        public string HotelCode { get; set; }
        public string HotelName { get; set; }
        public string StarRating { get; set; }
        public string HotelPictures { get; set; }
        public string HotelFacility { get; set; }
    }

    public class HotelRoomRS
    {
        public string Address { get; set; }
        public string CheckInTime { get; set; }
        public string CheckOutTime { get; set; }
        public string CityName { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string Currency { get; set; }
        public string EchoToken { get; set; }
        public string Email { get; set; }
        public List<string> Facilities { get; set; }
        public string FaxNo { get; set; }
        public int GTCityId { get; set; }
        public string HotelAmenities { get; set; }
        public string HotelCode { get; set; }
        public string HotelDescription { get; set; }
        public string HotelName { get; set; }
        /// <summary>
        /// Images and Facilities are split from the hotel's comma lists with empty entries removed,
        /// so "a.jpg,,b.jpg" gives two images.
        /// </summary>
        public Image[] Images { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string PhoneNo { get; set; }
        public string PostCode { get; set; }
        public RoomsType[] RoomTypes { get; set; }
        public int SourceId { get; set; }
        public string StarRating { get; set; }
        public DateTime TimeStamp { get; set; }
        public string TransactionIdentifier { get; set; }
        public decimal Version { get; set; }
    }

    public class Image
    {
        public string Url { get; set; }
    }

    public class RoomsType
    {
        public string RoomType { get; set; }
        public string BoardBasis { get; set; }
        public string Offer { get; set; }
        /// <summary>
        /// The room's nightly Rate times the nights of the requested stay.
        /// </summary>
        public decimal TotalPrice { get; set; }
        public decimal OriginalAmount { get; set; }
        public string CnxPolicy { get; set; }
        public bool CheckCNX { get; set; }
        public CancelPolicies CancelPolicies { get; set; }
    }

    public class CancelPolicies
    {
        public CancelPenalty[] CancelPenalties { get; set; }
    }

    public class CancelPenalty
    {
        public AmountPercent AmountPercent { get; set; }
    }

    public class AmountPercent
    {
        public AmountPercentTypeBasisType BasisType { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// What a cancel penalty's amount stands for. Only first-night amounts get the agent's markup.
    /// </summary>
    public enum AmountPercentTypeBasisType
    {
        FirstNightAmount,
        FullStay
    }

    /// <summary>
    /// The room that is checked, booked: the supplier, its hotel code, the room type and the stay.
    /// </summary>
    public class Accommodation
    {
        public int SourceId { get; set; }
        public string HotelCode { get; set; }
        /// <summary>
        /// Must equal a room's Type attribute exactly; with no match, CheckRates leaves TotalAmount
        /// "" and Book answers Failed.
        /// </summary>
        public string RoomType { get; set; }
        public StayDateRange StayDateRange { get; set; }
    }

    public class CheckRatesRQ
    {
        public string TraceId { get; set; }
        public Accommodation Accommodation { get; set; }
        public List<AgentMarkup> Markup { get; set; }
        public Agent Agent { get; set; }
        public GeneralInfo GeneralInfo { get; set; }
    }

    /// <summary>
    /// TotalAmount is text; "" means the supplier gave no amount.
    /// </summary>
    public class CheckRatesRS
    {
        public string Currency { get; set; }
        /// <summary>
        /// Written with the invariant culture, so the decimal mark is a point, as in "240.50",
        /// whatever the server's culture.
        /// </summary>
        public string TotalAmount { get; set; }
        public CancelPolicies CancelPolicies { get; set; }
    }

    public class HotelBookRQ
    {
        public string TraceId { get; set; }
        public Accommodation Accommodation { get; set; }
        public GeneralInfo GeneralInfo { get; set; }
    }

    public class HotelBookRS
    {
        public string Currency { get; set; }
        public string BookingReference { get; set; }
        public string Status { get; set; }
        public decimal TotalAmount { get; set; }
        public CancelPolicies CancelPolicies { get; set; }
    }

    /// <summary>
    /// The cancel request, and the supplier's answer with its Status filled in.
    /// </summary>
    public class HotelCancelRQRS
    {
        public string TraceId { get; set; }
        public int SourceId { get; set; }
        /// <summary>
        /// Cancel looks the booking up by supplier code and this reference and removes it, so
        /// cancelling the same reference a second time answers NotCancelled.
        /// </summary>
        public string BookingReference { get; set; }
        public string Status { get; set; }
    }
}
