-- The hotels' static data that a PRICE call reads (HotelBookingEngine.HotelStaticData).
CREATE TABLE IF NOT EXISTS hotel_static_data (
    gt_hotel_id integer PRIMARY KEY,
    images text,            -- comma list of image URLs
    check_in_time text,
    check_out_time text
);
