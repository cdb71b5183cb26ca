using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace AemCompanionCommon
{
    /// <summary>
    /// The command pipe's words, and the URL and path rules of the content server.
    /// </summary>
    public class WebHandler
    {
        public const string CommandPipeName = "aemcompanion";
        public const string CheckedOutRequest = "checkedout";
        public const string OpenWebRequest = "openweb";
        public const string MoreInfoRequest = "moreinfo";
        public const string UploadFolderRequest = "uploadfolder";
        public const string UploadFolderRemoteRequest = "uploadfolderremote";
        public const string AssetRequest = "asset";
        public const string OpenLocalRequest = "openlocal";
        public const string RevealLocalRequest = "reveallocal";
        public const string NotificationRequest = "notification";
        public const string IsMountLocationRequest = "ismountlocation";

        private const string kContentDam = "/content/dam";

        private ProcessExecutor mExecutor;

        public WebHandler(ProcessExecutor executor)
        {
            mExecutor = executor;
        }

        public static string UrlEncode(string value)
        {
            return WebUtility.UrlEncode(value);
        }

        public static string UrlDecode(string value)
        {
            return WebUtility.UrlDecode(value);
        }

        /// <summary>
        /// The server's /content/dam.json for any URL on it, keeping its context path.
        /// </summary>
        public static string GetContentDamJsonPath(Uri url)
        {
            return GetContentDamUrl(url) + ".json";
        }

        /// <summary>
        /// scheme://host:port, then the context path (what stands before /content/dam), then /content/dam.
        /// </summary>
        internal static string GetContentDamUrl(Uri url)
        {
            string path = url.AbsolutePath;
            int contentDam = path.IndexOf(kContentDam, StringComparison.Ordinal);
            string contextPath = (contentDam >= 0 ? path.Substring(0, contentDam) : path).TrimEnd('/');
            return url.GetLeftPart(UriPartial.Authority) + contextPath + kContentDam;
        }

        /// <summary>
        /// Navigates the browser to the URL, asking every cache on the way for a fresh copy.
        /// </summary>
        public static void NavigateNoCache(WebBrowser browser, string url)
        {
            browser.Navigate(url, null, null, "Pragma: no-cache\r\nCache-Control: no-cache\r\n");
        }

        /// <summary>
        /// Whether the path lies on the given drive letter.
        /// </summary>
        public static bool IsMountLocation(string path, char drive)
        {
            return drive != '\0' && path.Length >= 2 && path[1] == ':' && char.ToUpperInvariant(path[0]) == char.ToUpperInvariant(drive);
        }

        /// <summary>
        /// The drive paths of the files that the cache holds for a folder (or one file) on the
        /// mounted drive: an asset is checked out while the cache holds its local copy.
        /// </summary>
        public string[] GetCheckedOutAssets(string assetPath, string cacheContentPath)
        {
            string drivePath = assetPath.TrimEnd('\\', '/');
            string relative = drivePath.Length >= 2 && drivePath[1] == ':' ? drivePath.Substring(2) : drivePath;
            string localPath = Path.Combine(cacheContentPath, ProcessExecutor.ConvertToRelativePath(relative));
            if (mExecutor.DirectoryExists(localPath))
            {
                return Directory.GetFiles(localPath).Select(file => drivePath + "\\" + Path.GetFileName(file)).ToArray();
            }
            return mExecutor.FileExists(localPath) ? new[] { assetPath } : new string[0];
        }
    }
}
