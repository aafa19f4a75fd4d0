/*
 * Loads hotel.json from the test output folder, binds its "data" object to Data with Json.NET, and
 * checks the bound name, times, image counts and voltage.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RateHawkImg;
using Xunit;

namespace Backend.Tests
{
    public class RateHawkImgTests
    {
        [Fact]
        public void A_hotel_content_document_binds_to_Data()
        {
            string json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hotel.json"));

            Data hotel = JObject.Parse(json)["data"].ToObject<Data>();

            Assert.Equal("Palm Bay Hotel", hotel.name);
            Assert.Equal("15:00:00", hotel.check_in_time);
            Assert.Equal("12:00:00", hotel.check_out_time);
            Assert.Equal(2, hotel.images.Count);
            // The counts are compared in order, so the first room group must hold one image and
            // the second two.
            Assert.Equal(new[] { 1, 2 }, hotel.room_groups.Select(r => r.images.Count));
            Assert.Equal(220, hotel.facts.electricity.voltage.Single());
        }
    }
}
