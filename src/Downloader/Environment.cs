using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Downloader
{
    public class Environment : DorvaVex.EnvironmentBase<Environment>
    {
        /// <summary>
        /// The built-in address of the update server, used when the settings file is missing or
        /// unreadable. The real address is not known: this is a placeholder.
        /// </summary>
        public string ServerUrl
        {
            get { return "http://updates.example.com/downloader"; }
        }

        /// <summary>
        /// Reads the list of versions from the update server and returns the one with the highest
        /// version number.
        /// </summary>
        public OnlineVersion NewestOnlineVersion
        {
            get
            {
                DataContractJsonSerializer versionSerializer = new DataContractJsonSerializer(typeof(List<OnlineVersion>));
                using (MemoryStream versionStream = new MemoryStream(Encoding.UTF8.GetBytes(Globals.WebRequestGet(Globals.URL + "/versions.json"))))
                {
                    var versions = (List<OnlineVersion>)versionSerializer.ReadObject(versionStream);
                    return versions.OrderByDescending(v => new Version(v.name)).First();
                }
            }
        }
    }

    /// <summary>
    /// One entry of the update server's versions.json: the version and its installer's address.
    /// </summary>
    [DataContract]
    public class OnlineVersion
    {
        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string url { get; set; }
    }
}
