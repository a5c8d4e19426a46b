using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;

namespace Downloader
{
    /// <summary>
    /// Holds shared state and helpers for the downloader. These are fixed paths under the user's
    /// roaming application data, the server address, proxy settings read from a JSON file, an HTTP
    /// GET that applies those settings, and the version check against installed copies.
    /// LoadProxyObj must run before UseProxy for the proxy settings to take effect; until then,
    /// requests keep their default proxy.
    /// </summary>
    public class Globals
    {
        /// <summary>
        /// This is computed once, when the type loads, and the folder is never created here.
        /// </summary>
        internal static string AppDataPath = string.Concat(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"\Aconex");
        internal static string ProxyDetailsFile = string.Concat(AppDataPath, @"\proxy.txt");

        internal static string DownloadLocation = AppDataPath;

        internal static string TracePath = string.Concat(AppDataPath, @"\Logs");

        /// <summary>
        /// Proxy settings loaded from the proxy details file
        /// </summary>
        public static DorvaVex.Objects.ProxyDetails ProxyDetailsObj;

        public static string URL
        {
            get
            {
                var log = DorvaVex.Log4NetUtil.GetLogger(MethodBase.GetCurrentMethod());

                try
                {
                    // The settings file next to the executable wins, and it is used even if its
                    // ServerUrl is empty.
                    var settings = Downloader.Settings.Current();

                    if (settings != null)
                    {
                        log.Info($"serverUrl: {settings.ServerUrl}");

                        return settings.ServerUrl;
                    }
                }
                catch (Exception ex)
                {
                    // A broken settings file is logged, and the environment's address is used
                    // instead, just as when the file is absent.
                    log.Error(ex.Message, ex);
                }

                var serverUrl = Environment.Current.ServerUrl;

                log.Info($"serverUrl: {serverUrl}");

                return serverUrl;
            }
        }

        /// <summary>
        /// Load the proxy object with obtained from the proxy.txt file
        /// </summary>
        public static void LoadProxyObj()
        {
            // When the file is missing, ProxyDetailsObj keeps whatever it held, which is null at
            // start.
            if (File.Exists(ProxyDetailsFile))
            {
                DataContractJsonSerializer proxySerializer = new DataContractJsonSerializer(typeof(DorvaVex.Objects.ProxyDetails));
                using (MemoryStream proxyStream = new MemoryStream())
                {
                    using (FileStream proxyFileStream = new FileStream(ProxyDetailsFile, FileMode.Open, FileAccess.Read))
                    {
                        // The whole file is copied into memory first, and the deserializer reads
                        // that copy after it is rewound to position 0.
                        byte[] bytes = new byte[proxyFileStream.Length];
                        proxyFileStream.Read(bytes, 0, (int)proxyFileStream.Length);
                        proxyStream.Write(bytes, 0, (int)proxyFileStream.Length);
                        proxyStream.Position = 0;
                        ProxyDetailsObj = (DorvaVex.Objects.ProxyDetails)proxySerializer.ReadObject(proxyStream);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the proxy of the proxy file on a request: WebRequestGet and the installer download
        /// both go through it.
        /// </summary>
        internal static void UseProxy(WebRequest request)
        {
            // The proxy applies only when details are loaded, enabled and carry an address.
            // Otherwise the request's proxy is left untouched.
            if (ProxyDetailsObj != null && !String.IsNullOrEmpty(ProxyDetailsObj.proxy_address) && ProxyDetailsObj.use_proxy)
            {
                Downloader.Debug.DebugMessage(Debug.debug_warning, "using proxy server : " + ProxyDetailsObj.proxy_address);
                // With bypassOnLocal set to false, local addresses go through the proxy as well.
                request.Proxy = new WebProxy(ProxyDetailsObj.proxy_address, false);
                // Explicit credentials need the authentication flag plus both a name and a
                // password. Every other case falls back to the current user's default credentials.
                if (ProxyDetailsObj.proxy_needs_authentication && !String.IsNullOrEmpty(ProxyDetailsObj.ProxyUsername) && !String.IsNullOrEmpty(ProxyDetailsObj.ProxyPassword))
                {
                    request.Proxy.Credentials = new NetworkCredential(ProxyDetailsObj.ProxyUsername, ProxyDetailsObj.ProxyPassword);
                }
                else
                {
                    request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    Downloader.Debug.DebugMessage(Debug.debug_warning, "using default proxy credentials");
                }
            }
        }

        internal static string WebRequestGet(string completeurl)
        {
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(completeurl);
                request.ContentType = "application/json";

                var uri = new Uri(completeurl);
                Downloader.Debug.DebugMessage(Debug.debug_warning, "URL: " + uri.ToString());

                request.Method = "GET";
                request.KeepAlive = true;

                UseProxy(request);

                // Error statuses such as 404 make GetResponse throw a WebException, which goes
                // straight to the catch below.
                response = (HttpWebResponse)request.GetResponse();

                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        {
                            // A 200 body is read as UTF-8, whatever charset the server declares.
                            StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                            return sr.ReadToEnd();
                        }
                    case HttpStatusCode.Moved:
                    case HttpStatusCode.Redirect:
                        throw new Exception(string.Format("Unable to read response content.  URL has moved. StatusCode={0}.", response.StatusCode));
                    case HttpStatusCode.NotFound:
                        throw new Exception(string.Format("Unable to read response content. URL not found. StatusCode={0}.", response.StatusCode));
                    // A 201 response returns the literal "Created" instead of the body.
                    case HttpStatusCode.Created:
                        return "Created";
                    default:
                        throw new Exception(string.Format("Unable to read response content. StatusCode={0}.", response.StatusCode));
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is joined on a new line for the log, and the
                // exception is then rethrown unchanged.
                string errordesc = ex.Message;
                if (ex.InnerException != null)
                {
                    errordesc += " " + System.Environment.NewLine + ex.InnerException.Message;
                }
                Downloader.Debug.DebugMessage(Debug.debug_info, "Error in WebRequestGet: " + errordesc);
                throw;
            }
            finally
            {
                // The open response holds one of the few connections allowed to the server.
                if (response != null) response.Close();
            }
        }

        /// <summary>
        /// This method checks to see if this installation is the newest 
        /// </summary>
        /// <returns>
        /// true  - an installed version is at least the online version 
        /// false - there is a newer version online, so there are changes to install first
        /// </returns>
        public static bool AreWeUpToDate()
        {
            // Constructing the Version throws if NewestOnlineVersion.name is not a dotted version
            // string.
            Version myOnlineVersion = new Version(Environment.Current.NewestOnlineVersion.name);

            foreach (var myInstalledVersion in DorvaVex.Environment.Current.InstalledVersions)
            {
                if (myInstalledVersion != null && myInstalledVersion.DisplayVersion >= myOnlineVersion)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
