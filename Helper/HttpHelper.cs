using System;
using System.Net.Http;
using System.Text;

namespace Helper
{
    /// <summary>
    /// Page requests for the adapters, through the platform's default proxy settings.
    /// </summary>
    public static class HttpHelper
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private static readonly HttpClient NoRedirect = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };

        public static string Get(string url)
        {
            return Get(url, false);
        }

        public static string Get(string url, Encoding encoding)
        {
            return Get(url, false, encoding);
        }

        /// <summary>
        /// The page's text. A page that can't be had throws when throwex is true, else gives "".
        /// </summary>
        public static string Get(string url, bool throwex)
        {
            return Get(url, throwex, Encoding.UTF8);
        }

        private static string Get(string url, bool throwex, Encoding encoding)
        {
            try
            {
                using (HttpResponseMessage r = Client.GetAsync(url).Result)
                {
                    r.EnsureSuccessStatusCode();
                    return encoding.GetString(r.Content.ReadAsByteArrayAsync().Result);
                }
            }
            catch (Exception)
            {
                if (throwex)
                {
                    throw;
                }
                return "";
            }
        }

        /// <summary>
        /// True when the address answers with success.
        /// </summary>
        public static bool CheckUri(string url)
        {
            try
            {
                using (HttpResponseMessage r = Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).Result)
                {
                    return r.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The address that the url's redirect leads to; the url itself when it answers without
        /// one, "" when it can't be had.
        /// </summary>
        public static string ConvereUrl(string url)
        {
            try
            {
                using (HttpResponseMessage r = NoRedirect.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).Result)
                {
                    return r.Headers.Location == null ? url : new Uri(new Uri(url), r.Headers.Location).ToString();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
