using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace App.Controls
{
    public class NetworkHelper
    {
        /// <summary>
        /// Returns true as soon as the stream opens, and false on any exception.
        /// </summary>
        public static bool IsOnline()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead(StringTable.GetString76())) //connect to a website
                    return true;
            }
            catch
            {
                return false;
            }
        }

        public delegate void UploadStringCallback(Object sender, UploadStringCompletedEventArgs e);
        public static bool PostJson(Dictionary<Object, Object> data, string url, Object userState = null, UploadStringCallback callback = null)
        {
            string requestJsonData = JsonConvert.SerializeObject(data);
            return PostStringAsync(requestJsonData, url, userState, callback);
        }
        /// <summary>
        /// True only means the request was started. The outcome, including errors, arrives through
        /// the callback's e.Error.
        /// </summary>
        public static bool PostStringAsync(string data, string url, Object userState = null, UploadStringCallback callback = null)
        {
            var client = new WebClient();
            try
            {
                if (callback != null)
                    client.UploadStringCompleted += new System.Net.UploadStringCompletedEventHandler(callback);
                client.Headers[StringTable.GetString77()] = StringTable.GetString78();
                client.Encoding = Encoding.UTF8;
                Uri u = new Uri(url);
                client.UploadStringAsync(u, StringTable.GetString79(), data, userState);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public delegate void UploadFileCallback(object sender, UploadFileCompletedEventArgs e);
        /// <summary>
        /// True only means the upload was started.
        /// </summary>
        public static bool UploadFormFile(NameValueCollection formParameters, string requestUrl, string fileFullPath, Object UserState = null, UploadFileCallback callback = null)
        {
            try
            {
                var client = new WebClient();
                client.Headers[StringTable.GetString77()] = StringTable.GetString78();
                client.Encoding = Encoding.UTF8;
                // The parameters are sent in the URL query string, not in the form body.
                client.QueryString = formParameters;
                Uri u = new Uri(requestUrl);
                if (callback != null)
                    client.UploadFileCompleted += new UploadFileCompletedEventHandler(callback);
                client.UploadFileAsync(u, StringTable.GetString79(), fileFullPath, UserState);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// formParameters needs at least as many entries as there are files. Because &amp;&amp;
        /// short-circuits, no further files are uploaded once one call returns false.
        /// </summary>
        public static bool UploadFormFiles(List<NameValueCollection> formParameters, string requestUrl, List<string> fileFullPath, Object UserState = null, UploadFileCallback callback = null)
        {
            int fileCount = fileFullPath.Count;
            bool result = true;
            for (int index = 0; index < fileCount; index++)
            {
                string fileX = fileFullPath[index];
                NameValueCollection formParameter = formParameters[index];
                result = result && UploadFormFile(formParameter, requestUrl, fileX, UserState, callback);
            }
            return result;
        }

        /// <summary>
        /// UserState must be null or a Control, which is re-enabled first whatever the result.
        /// </summary>
        public static void HandleUploadResult(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.UserState != null)
                ((Control)e.UserState).Enabled = true;

            if (e.Error != null)
            {
                MessageBox.Show(StringTable.GetString80(), StringTable.GetString81(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                try
                {
                    // A missing key throws KeyNotFoundException, which is caught and shown as the
                    // generic message.
                    var valuesX = JsonConvert.DeserializeObject<Dictionary<string, string>>(e.Result);
                    string status = valuesX[StringTable.GetString82()];
                    string message = valuesX[StringTable.GetString83()];

                    if (status.Equals(StringTable.GetString11()))
                    {
                        System.Windows.Forms.MessageBox.Show(message, StringTable.GetString84(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(message, StringTable.GetString85(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                }
                catch (Exception)
                {
                    MessageBox.Show(StringTable.GetString86(), StringTable.GetString84(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        public static Stream OpenUrlStream(string url)
        {
            // The caller must dispose the returned stream.
            return WebRequest.Create(url).GetResponse().GetResponseStream();
        }

        public static string UploadString(string data, string url)
        {
            var client = new WebClient();

            try
            {
                client.Headers[StringTable.GetString77()] = StringTable.GetString78();
                client.Encoding = Encoding.UTF8;
                Uri u = new Uri(url);
                // Blocks until the response arrives. Any failure returns null.
                return client.UploadString(u, data);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Only wireless and Ethernet interfaces are read, and only their IPv4 addresses;
        /// operational status is not checked.
        /// </summary>
        public static List<string> GetLocalIPv4Addresses()
        {
            List<string> ips = new List<string>();

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ips.Add(ip.Address.ToString());
                        }
                    }
                }
            }

            return ips;
        }

        public static List<string> GetHostIPv4Addresses()
        {
            List<string> ips = new List<string>();
            try
            {
                // Any failure leaves the list empty.
                var host = Dns.GetHostByName(Dns.GetHostName());

                foreach (var ip in host.AddressList)
                {
                    ips.Add(ip.ToString());
                }
            }
            catch
            {
                //nothing to log here...
            }

            return ips;
        }

        /// <summary>
        /// Each address is kept, followed by a copy with its last segment replaced. Only the copies
        /// are checked for duplicates.
        /// </summary>
        public static List<string> AddWildcardVariants(List<string> ips)
        {
            List<string> result = new List<string>();

            foreach (string ip in ips)
            {
                result.Add(ip);

                string[] ipP = ip.Split(StringTable.GetString18()[0]);
                if (ipP[ipP.Length - 1] != StringTable.GetString14())
                {
                    ipP[ipP.Length - 1] = StringTable.GetString14();
                    string ipX = string.Join(StringTable.GetString18(), ipP);

                    if (!result.Contains(ipX))
                        result.Add(ipX);
                }
            }

            return result;
        }

        public static List<string> GetNonMatchingAddresses()
        {
            List<string> ips = new List<string>();

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                {
                    // An address is kept when the pattern does not match it in full.
                    Match match = Regex.Match(ip.Address.ToString(), StringTable.GetString87());
                    if (!match.Success || !match.Value.Equals(ip.Address.ToString()))
                    {
                        ips.Add(ip.Address.ToString());
                    }
                }
            }

            return ips;
        }

        public static string BuildQueryString(params string[] items)
        {
            int length = items.Length;
            // An odd count returns the table entry instead of a partial query.
            if (length % 2 == 1)
            {
                return StringTable.GetString3();
            }
            var nameValue = HttpUtility.ParseQueryString(string.Empty);
            for (int i = 0; i < length; i = i + 2)
            {
                nameValue[items[i]] = items[i + 1];
            }
            // ToString URL-encodes the names and values.
            return nameValue.ToString();
        }
    }
}
