using System;
using System.IO;

namespace AemCompanionCommon
{
    /// <summary>
    /// A small file that holds the host that an integration is set up for; the integration is on
    /// while the file exists.
    /// </summary>
    internal class HostConfigFile
    {
        private readonly string mPath;

        public HostConfigFile(Environment.SpecialFolder folder, string fileName)
        {
            mPath = Path.Combine(Environment.GetFolderPath(folder), "AemCompanion", fileName);
        }

        public bool Exists()
        {
            return File.Exists(mPath);
        }

        public void Write(string host)
        {
            if (String.IsNullOrWhiteSpace(host))
            {
                throw new ArgumentException("A host is required", "host");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(mPath));
            File.WriteAllText(mPath, host);
        }

        public void Delete()
        {
            File.Delete(mPath);
        }
    }
}
