using System.Configuration;
using System.Data;
using Npgsql;

namespace HotelBookingEngine
{
    /// <summary>
    /// The hotels' static data in PostgreSQL (App_Data/schema.sql), reached through the
    /// StaticData connection string.
    /// </summary>
    public class HotelStaticData
    {
        /// <summary>
        /// The hotel's row: column 0 a comma list of image URLs, column 1 the check-in time and
        /// column 2 the check-out time. No row for an unknown hotel.
        /// </summary>
        public DataTable GetHotelImages(int GTHotelId)
        {
            DataTable table = new DataTable();
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["StaticData"].ConnectionString))
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter("SELECT images, check_in_time, check_out_time FROM hotel_static_data WHERE gt_hotel_id = @GTHotelId", connection))
            {
                adapter.SelectCommand.Parameters.AddWithValue("GTHotelId", GTHotelId);
                adapter.Fill(table);
            }
            return table;
        }
    }
}
