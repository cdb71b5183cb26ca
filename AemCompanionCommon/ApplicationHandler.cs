using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;

namespace AemCompanionCommon
{
    /// <summary>
    /// Base of the tray's application controller: the content server's changes feed, and
    /// system helpers.
    /// </summary>
    public class ApplicationHandler
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public enum ApplicationStatus { CONNECTED, CONNECTING, DISCONNECTED, TRANSFERRING }

        private readonly Guid mAppGuid;

        public ApplicationHandler(Guid appGuid)
        {
            mAppGuid = appGuid;
        }

        /// <summary>
        /// The content server whose changes are polled.
        /// </summary>
        public string TargetAemHost { get; set; }

        /// <summary>
        /// The changes that the server has not yet given to this application; none when the
        /// server can't be read.
        /// </summary>
        public async Task<AemNotificationResponse[]> RequestChanges(string host)
        {
            try
            {
                string url = String.Format("{0}.changes.json?app={1}", WebHandler.GetContentDamUrl(new Uri(host)), mAppGuid);
                using (var client = new WebClient())
                {
                    string json = await client.DownloadStringTaskAsync(url);
                    return JsonConvert.DeserializeObject<AemNotificationResponse[]>(json) ?? new AemNotificationResponse[0];
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("Unable to read changes from {0}: {1}", host, ex.Message);
                return new AemNotificationResponse[0];
            }
        }

        /// <summary>
        /// The embedded browser's cookies for the URL (Windows only; elsewhere empty).
        /// </summary>
        public static string GetCookies(Uri url)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return "";
            }
            int size = 0;
            NativeMethods.InternetGetCookieEx(url.ToString(), null, null, ref size, NativeMethods.INTERNET_COOKIE_HTTPONLY, IntPtr.Zero);
            if (size <= 0)
            {
                return "";
            }
            var cookies = new StringBuilder(size);
            return NativeMethods.InternetGetCookieEx(url.ToString(), null, cookies, ref size, NativeMethods.INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) ? cookies.ToString() : "";
        }

        /// <summary>
        /// The system proxy for the URL, or "" when it is reached directly.
        /// </summary>
        public static string GetSystemProxySettings(string url)
        {
            var target = new Uri(url);
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            if (proxy == null || proxy.IsBypassed(target))
            {
                return "";
            }
            Uri proxyUri = proxy.GetProxy(target);
            return proxyUri == null || proxyUri == target ? "" : proxyUri.ToString();
        }

        /// <summary>
        /// A size in megabytes as "512 MB" or "10.5 GB".
        /// </summary>
        public static string GetDisplaySize(long megabytes)
        {
            if (megabytes < 1024)
            {
                return String.Format("{0} MB", megabytes);
            }
            return String.Format("{0} GB", (megabytes / 1024.0).ToString("0.#"));
        }

        /// <summary>
        /// The free share (0 to 1) of the drive that holds the path.
        /// </summary>
        public static double GetAvailableDriveSpacePercent(string path)
        {
            string fullPath = Path.GetFullPath(path);
            DriveInfo drive = DriveInfo.GetDrives()
                .Where(d => d.IsReady && d.TotalSize > 0 && fullPath.StartsWith(d.Name, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.Name.Length)
                .First();
            return (double)drive.AvailableFreeSpace / drive.TotalSize;
        }
    }
}
