/*
 * Holds values bound from the AppSettings configuration section: database file name, EFT server
 * address and port, watcher interval and host ID. Each read of AppDataPath rebuilds the folder
 * path and creates the folder if it is missing.
 */
using System;
using System.IO;

namespace OPIBridge.Util
{
    public class AppSettings
    {
        public string DatabaseFilename { get; set; }
        /// <summary>
        /// Plain concatenation works because AppDataPath ends with a separator, so the file lands
        /// directly in the OPI-Bridge folder.
        /// </summary>
        public string DatabaseFilePath { get => AppDataPath + DatabaseFilename; }

        public string AppDataPath
        {
            get
            {
                var path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + "Soltevan" + Path.DirectorySeparatorChar + "OPI-Bridge" + Path.DirectorySeparatorChar;
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return path;
            }
        }

        public string EFTServerAddress { get; set; }
        public int EFTServerPort { get; set; }

        public int Interval { get; set; } = 86400;//seconds --> 24 hr
        public string HostId { get; set; } = "OPIBRIDG";
    }
}
