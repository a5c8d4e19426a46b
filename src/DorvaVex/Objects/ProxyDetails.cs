/*
 * Declares proxy settings as a data contract; each DataMember has no Name, so its JSON key is
 * exactly the property's spelling.
 */
using System.Runtime.Serialization;

namespace DorvaVex.Objects
{
    /// <summary>
    /// The proxy settings that Globals.LoadProxyObj reads from proxy.txt (JSON).
    /// </summary>
    [DataContract]
    public class ProxyDetails
    {
        [DataMember]
        public string proxy_address { get; set; }

        [DataMember]
        public bool use_proxy { get; set; }

        [DataMember]
        public bool proxy_needs_authentication { get; set; }

        /// <summary>
        /// Key casing changes here from snake_case to PascalCase; renaming any property changes the
        /// key the JSON must use.
        /// </summary>
        [DataMember]
        public string ProxyUsername { get; set; }

        [DataMember]
        public string ProxyPassword { get; set; }
    }
}
