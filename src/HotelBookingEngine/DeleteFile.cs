using System;
using System.IO;

namespace HotelBookingEngine
{
    public static class DeleteFile
    {
        /// <summary>
        /// Deletes the files under StaticData/Temp/ of the application folder that were last
        /// accessed before today, the rule the PRICE call uses for the saved hotel lists.
        /// </summary>
        public static void DeleteFiles()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StaticData", "Temp");
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                FileInfo finfo = new FileInfo(file);
                if (finfo.LastAccessTime.Date < DateTime.Now.Date)
                    finfo.Delete();
            }
        }
    }
}
