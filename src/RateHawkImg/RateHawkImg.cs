/*
 * Plain data classes that mirror a nested JSON hotel record. Data holds the hotel's address,
 * contact, policy, image and room-group fields, and points to the smaller classes for each nested
 * object or array. Debug and ApiEndpoint hold request metadata and per-endpoint counters. Property
 * names are the JSON keys themselves, snake_case included, so Json.NET's name matching binds them
 * without attributes. None of the classes has logic; a deserializer fills them top-down from the
 * outermost object.
 */
using System;
using System.Collections.Generic;

namespace RateHawkImg
{
    public class AmenityGroup
    {
        public List<string> amenities { get; set; }
        public List<string> non_free_amenities { get; set; }
        public string group_name { get; set; }
    }

    public class ApiEndpoint
    {
        public string endpoint { get; set; }
        public bool is_active { get; set; }
        public bool is_limited { get; set; }
        public int remaining { get; set; }
        public int requests_number { get; set; }
        /// <summary>
        /// The property is not nullable, so an absent key leaves reset at DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime reset { get; set; }
        public int seconds_number { get; set; }
    }

    /// <summary>
    /// Value-type members such as hid, star_rating, latitude, is_closed and deleted become 0, 0.0
    /// or false when their key is missing, so a real zero can't be told from an absent one. Lists
    /// and nested objects stay null instead, and callers must check them before use.
    /// </summary>
    public class Data
    {
        public string address { get; set; }
        public List<AmenityGroup> amenity_groups { get; set; }
        public string check_in_time { get; set; }
        public string check_out_time { get; set; }
        public List<DescriptionStruct> description_struct { get; set; }
        public string email { get; set; }
        public string hotel_chain { get; set; }
        public int hid { get; set; }
        public string id { get; set; }
        /// <summary>
        /// images_ext pairs each url with a category_slug, while images holds bare strings; the two
        /// lists bind independently and nothing here keeps them in step.
        /// </summary>
        public List<ImagesExt> images_ext { get; set; }
        public string kind { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string name { get; set; }
        public MetapolicyStruct metapolicy_struct { get; set; }
        public string metapolicy_extra_info { get; set; }
        public string phone { get; set; }
        public List<PolicyStruct> policy_struct { get; set; }
        public string postal_code { get; set; }
        public Region region { get; set; }
        public List<RoomGroup> room_groups { get; set; }
        public int star_rating { get; set; }
        public List<string> serp_filters { get; set; }
        public StarCertificate star_certificate { get; set; }
        public bool is_closed { get; set; }
        public Facts facts { get; set; }
        public List<string> payment_methods { get; set; }
        public string front_desk_time_start { get; set; }
        public string front_desk_time_end { get; set; }
        public bool is_gender_specification_required { get; set; }
        public bool deleted { get; set; }
        public KeysPickup keys_pickup { get; set; }
        public List<string> images { get; set; }
    }

    public class Debug
    {
        public ApiEndpoint api_endpoint { get; set; }
        public Request request { get; set; }
        public string method { get; set; }
        public string real_ip { get; set; }
        public string request_id { get; set; }
        public int key_id { get; set; }
        public int api_key_id { get; set; }
        public DateTime utcnow { get; set; }
    }

    public class DescriptionStruct
    {
        public List<string> paragraphs { get; set; }
        public string title { get; set; }
    }
    
    public class Electricity
    {
        /// <summary>
        /// frequency and voltage are integer lists rather than single values, so one record can
        /// carry several readings.
        /// </summary>
        public List<int> frequency { get; set; }
        public List<int> voltage { get; set; }
        public List<string> sockets { get; set; }
    }


    public class ImagesExt
    {
        public string url { get; set; }
        public string category_slug { get; set; }
    }

    public class KeysPickup
    {
        public string type { get; set; }
        public string phone { get; set; }
        public bool is_contactless { get; set; }
        public string email { get; set; }
        public string apartment_office_address { get; set; }
        public string apartment_extra_information { get; set; }
    }

    public class MetapolicyStruct
    {
        /// <summary>
        /// Most policy categories are List&lt;object&gt;, so each element stays as whatever untyped
        /// token the deserializer builds and must be inspected at runtime. Only check_in_check_out,
        /// children, no_show, parking, pets and visa have typed classes.
        /// </summary>
        public List<object> add_fee { get; set; }
        public List<CheckInCheckOut> check_in_check_out { get; set; }
        public List<Child> children { get; set; }
        public List<object> children_meal { get; set; }
        public List<object> cot { get; set; }
        public List<object> deposit { get; set; }
        public List<object> extra_bed { get; set; }
        public List<object> internet { get; set; }
        public List<object> meal { get; set; }
        /// <summary>
        /// no_show and visa are single objects, not lists like their neighbours, so a JSON array at
        /// these keys would not bind.
        /// </summary>
        public NoShow no_show { get; set; }
        public List<Parking> parking { get; set; }
        public List<Pet> pets { get; set; }
        public List<object> shuttle { get; set; }
        public Visa visa { get; set; }
    }

    public class Parking
    {
        public string currency { get; set; }
        public string inclusion { get; set; }
        public string territory_type { get; set; }
        /// <summary>
        /// price is kept as text exactly as sent; any arithmetic needs the caller to parse it, with
        /// currency and price_unit giving its meaning.
        /// </summary>
        public string price { get; set; }
        public string price_unit { get; set; }
    }

    public class PolicyStruct
    {
        public List<string> paragraphs { get; set; }
        public string title { get; set; }
    }

    public class Register
    {
        public string record { get; set; }
        public string link { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string status { get; set; }
        public string fsa_kind { get; set; }
        public string fsa_name { get; set; }
        public string address { get; set; }
        public string status_end_date { get; set; }
        public List<object> rooms { get; set; }
    }

    public class Request
    {
        public string id { get; set; }
        public string language { get; set; }
    }

    public class RoomGroup
    {
        public string name { get; set; }
        public List<string> images { get; set; }
        public List<ImagesExt> images_ext { get; set; }
        public NameStruct name_struct { get; set; }
        public List<string> room_amenities { get; set; }
        public int room_group_id { get; set; }
        public RgExt rg_ext { get; set; }
    }

    public class StarCertificate
    {
        public string valid_to { get; set; }
        public string certificate_id { get; set; }
    }

    public class Visa
    {
        public string visa_support { get; set; }
    }

    /// <summary>
    /// The objects below bind only the keys that the program reads; Json.NET skips the others.
    /// </summary>
    public class CheckInCheckOut
    {
    }

    public class Child
    {
    }

    public class Facts
    {
        public Electricity electricity { get; set; }
    }

    /// <summary>
    /// An empty class still becomes a non-null instance when its key holds a JSON object, so a null
    /// reference means the key was absent or null, not that the object was empty.
    /// </summary>
    public class NameStruct
    {
    }

    public class NoShow
    {
    }

    public class Pet
    {
    }

    public class Region
    {
    }

    public class RgExt
    {
    }
}
