// Stand-in for aejw.Network.NetworkDrive, the outside library that maps a network share to a
// drive letter through Windows' networking API. That library and API can't be had here, so this
// plain stand-in only records the mappings of this process and refuses what Windows refuses.
using System;
using System.Collections.Generic;

namespace aejw.Network
{
    /// <summary>
    /// Maps and unmaps a share on a local drive letter such as "X:".
    /// </summary>
    public class NetworkDrive
    {
        private static readonly Dictionary<string, string> sMappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool Persistent { get; set; }

        public string LocalDrive { get; set; }

        public string ShareName { get; set; }

        public bool Force { get; set; }

        /// <summary>
        /// Maps ShareName on LocalDrive; a letter already mapped is refused unless Force is set.
        /// </summary>
        public void MapDrive()
        {
            lock (sMappings)
            {
                if (sMappings.ContainsKey(LocalDrive) && !Force)
                {
                    throw new InvalidOperationException(String.Format("The local device name {0} is already in use.", LocalDrive));
                }
                sMappings[LocalDrive] = ShareName;
            }
        }

        /// <summary>
        /// Removes the mapping of LocalDrive; a letter that is not mapped is refused.
        /// </summary>
        public void UnMapDrive()
        {
            lock (sMappings)
            {
                if (!sMappings.Remove(LocalDrive))
                {
                    throw new InvalidOperationException(String.Format("The network connection {0} does not exist.", LocalDrive));
                }
            }
        }
    }
}
