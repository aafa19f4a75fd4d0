using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace RateHawkImg.Example
{
    /// <summary>
    /// Reads a RateHawk hotel-content document, binds its hotel object ("data") to RateHawkImg.Data
    /// and prints the hotel's name, its check-in and check-out times and the image URLs of the hotel
    /// and of each room group.
    /// Usage: mono RateHawkImgExample.exe hotel.json
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Data hotel = JObject.Parse(File.ReadAllText(args[0]))["data"].ToObject<Data>();
            Console.WriteLine("Hotel: " + hotel.name);
            Console.WriteLine("Check-in: " + hotel.check_in_time + ", check-out: " + hotel.check_out_time);
            // images and room_groups stay null when their keys are missing.
            Console.WriteLine("Hotel images:");
            foreach (string url in hotel.images ?? new List<string>())
                Console.WriteLine("  " + url);
            foreach (RoomGroup room in hotel.room_groups ?? new List<RoomGroup>())
            {
                Console.WriteLine("Room group: " + room.name);
                foreach (string url in room.images ?? new List<string>())
                    Console.WriteLine("  " + url);
            }
        }
    }
}
