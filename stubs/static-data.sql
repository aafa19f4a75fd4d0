-- Stand-in data: sample rows of the static-data table (src/App_Data/schema.sql) for the hotels
-- of stubs/inventory.xml, by their GT hotel id.
INSERT INTO hotel_static_data (gt_hotel_id, images, check_in_time, check_out_time) VALUES
    (1001, 'https://img.example.com/gt/1001-lobby.jpg,https://img.example.com/gt/1001-pool.jpg', '15:00', '12:00'),
    (1002, NULL, '14:00', '12:00'),
    (1003, 'https://img.example.com/gt/1003-front.jpg', '14:00', '11:00')
ON CONFLICT (gt_hotel_id) DO NOTHING;
