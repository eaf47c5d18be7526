/*
 * Builds a file path inside the app's personal folder, which is used for the SQLite database.
 */
using System;
using System.IO;

namespace EvraRix.Droid
{
    public class FileAccessHelper
    {
        public static string GetLocalFilePath(string fileName)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(path, fileName);
        }
    }
}
