using System;

namespace AemCompanionCommon
{
    /// <summary>
    /// One change on the content server.
    /// </summary>
    public class AemNotification
    {
        public string UserId { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// What happened: created, modified or removed.
        /// </summary>
        public string Action { get; set; }
    }

    /// <summary>
    /// One entry of the content server's changes feed.
    /// </summary>
    public class AemNotificationResponse
    {
        public AemNotification Notification { get; set; }

        /// <summary>
        /// The change in one line, e.g. "a.jpg was modified by admin".
        /// </summary>
        public override string ToString()
        {
            if (Notification == null)
            {
                return "";
            }
            string name = (Notification.Path ?? "").TrimEnd('/');
            return String.Format("{0} was {1} by {2}", name.Substring(name.LastIndexOf('/') + 1), Notification.Action, Notification.UserId);
        }
    }
}
