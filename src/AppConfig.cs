using System;
using System.IO;
using System.Xml.Serialization;

namespace CopyApp
{
    /// <summary>
    /// The pill's settings, kept as XML in the user's application-data folder.
    /// </summary>
    // XmlSerializer only handles public types.
    public class AppConfig
    {
        /// <summary>Seconds the pill stays up; 1.5 is PillWindow's own default interval.</summary>
        public double Duration { get; set; } = 1.5;
        /// <summary>0 follows the system, 1 is dark and 2 is light.</summary>
        public int Theme { get; set; } = 0;
        /// <summary>0-5: bottom centre, bottom right, bottom left, top right, top centre, top left.</summary>
        public int Position { get; set; } = 0;

        public static AppConfig Load(string path)
        {
            // A missing or unreadable file is not an error: the program starts with the defaults.
            try
            {
                using (var stream = File.OpenRead(path))
                    return (AppConfig)new XmlSerializer(typeof(AppConfig)).Deserialize(stream);
            }
            catch (Exception)
            {
                return new AppConfig();
            }
        }

        public void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(AppConfig)).Serialize(stream, this);
        }
    }
}
