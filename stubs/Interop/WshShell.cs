// Stand-in for IWshRuntimeLibrary, the Windows Script Host COM library that writes shell links
// (.lnk files). COM and that library can't be had here, so this plain stand-in writes the link
// as a small text file holding its target and description.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// A shell link that is written to its path by Save.
    /// </summary>
    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string Description { get; set; }

        void Save();
    }

    /// <summary>
    /// Creates shell links.
    /// </summary>
    public class WshShellClass
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string mPath;

            public WshShortcut(string path)
            {
                mPath = path;
            }

            public string TargetPath { get; set; }

            public string Description { get; set; }

            public void Save()
            {
                File.WriteAllText(mPath, String.Format("[Shortcut]{0}Target={1}{0}Description={2}{0}", Environment.NewLine, TargetPath, Description));
            }
        }
    }
}
