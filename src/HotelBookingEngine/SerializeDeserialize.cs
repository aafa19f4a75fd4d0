namespace HotelBookingEngine
{
    /// <summary>
    /// Reads a serialized XML document back into a T, the same way as Core.Common.Deserialize.
    /// </summary>
    public class SerializeDeserialize<T>
    {
        public T DeserializeData(string xml)
        {
            return Core.Common.Deserialize<T>(xml);
        }
    }
}
