using System;
using Newtonsoft.Json.Linq;

namespace AemCompanionCommon
{
    /// <summary>
    /// An event from the backend, with its JSON fields.
    /// </summary>
    public class BackendEventArgs : EventArgs
    {
        private readonly JObject mData;

        public BackendEventArgs(string eventName, JObject data)
        {
            EventName = eventName;
            mData = data;
        }

        public string EventName { get; private set; }

        public string GetString(string name)
        {
            return (string)mData[name];
        }

        public int GetInt(string name)
        {
            return (int?)mData[name] ?? 0;
        }

        public bool GetBool(string name)
        {
            return (bool?)mData[name] ?? false;
        }

        public string[] GetStringArray(string name)
        {
            JToken values = mData[name];
            return values == null ? new string[0] : values.ToObject<string[]>();
        }
    }

    /// <summary>
    /// The backend asks for a local folder to upload, or for the target to upload it to.
    /// </summary>
    public class GetFolderEventArgs : EventArgs
    {
        public GetFolderEventArgs(bool isTarget)
        {
            IsTarget = isTarget;
        }

        public bool IsTarget { get; private set; }
    }

    /// <summary>
    /// The backend asks for a new log level: the log configuration file, its new contents, and the level.
    /// </summary>
    public class ChangeLogLevelEventArgs : EventArgs
    {
        public ChangeLogLevelEventArgs(string filePath, string config, string level)
        {
            FilePath = filePath;
            Config = config;
            Level = level;
        }

        public string FilePath { get; private set; }

        public string Config { get; private set; }

        public string Level { get; private set; }
    }

    /// <summary>
    /// The backend asks to show or hide one of the tray's windows.
    /// </summary>
    public class ToggleDialogEventArgs : EventArgs
    {
        public ToggleDialogEventArgs(string dialogName, bool showDialog)
        {
            DialogName = dialogName;
            ShowDialog = showDialog;
        }

        public string DialogName { get; private set; }

        public bool ShowDialog { get; private set; }
    }
}
