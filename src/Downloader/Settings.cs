using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Downloader
{
    public class Settings
    {
        public string ServerUrl { get; set; }

        public static FileInfo ConfigFile()
        {
            // The settings file sits next to the executable as "<assembly path>.settings.xml", apart
            // from the standard app config, which has another root element.
            return new FileInfo(Assembly.GetExecutingAssembly().Location + ".settings.xml");
        }

        internal static XmlSerializer Ser()
        {
            // The serializer is built on the declaring type, Settings, so the root XML element
            // must match that type.
            return new XmlSerializer(MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// We are going to load configuration data from the global config file
        /// </summary>
        public static Settings Current()
        {
            var file = ConfigFile();

            if (file.Exists)
            {
                Settings settings;
                using (var reader = file.OpenText())
                {
                    settings = (Settings)Ser().Deserialize(reader);
                }

                return settings;
            }
            else
            {
                return null;
            }
        }
    }

    public static class Extensions
    {
        public static void Save(this Downloader.Settings value)
        {
            // Create overwrites the whole config file, so any other elements stored in it are
            // lost.
            using (var stream = Settings.ConfigFile().Create())
            {
                Settings.Ser().Serialize(stream, value);
                stream.Close();
            }
        }
    }
}
