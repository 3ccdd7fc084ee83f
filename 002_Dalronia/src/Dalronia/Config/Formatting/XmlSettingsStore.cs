/*
 * Holds one FormatOptions object and moves it between memory and XML files with XmlSerializer. The
 * constructor makes sure the default directory and default file exist. It loads that file, or
 * rewrites it with defaults if it cannot be read, and then points SettingsLocation.LOCATION at an
 * existing file. After construction, each successful Save or Load records its path in LOCATION.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;

namespace Dalronia.Config.Formatting
{
    public class XmlSettingsStore : SettingsProvider
    {
        private FormatOptions config;
        /// <summary>
        /// True only while the constructor runs, so startup reads and writes of the default file
        /// leave LOCATION alone.
        /// </summary>
        private bool initializing;

        static XmlSettingsStore()
        {
            // Runs once for the type and registers CanLoad, wrapped in the TextFilter delegate,
            // under LOCAL_XML_FILE.
            RegisterConverter(ExportKind.LOCAL_XML_FILE, new Dalronia.Dialogs.ThemeStyle.TextFilter(CanLoad));
        }

        public XmlSettingsStore()
            : base()
        {
            key = ExportKind.LOCAL_XML_FILE;
            config = new FormatOptions();
            initializing = true;

            if (!Directory.Exists(SettingsLocation.APPLICATION_DEFAULT_DIR))
            {
                Directory.CreateDirectory(SettingsLocation.APPLICATION_DEFAULT_DIR);
            }
            if (!File.Exists(SettingsLocation.CONFIG_FILE_XML_DEFAULT))
            {
                this.Save(SettingsLocation.CONFIG_FILE_XML_DEFAULT);
            }
            else
            {
                try
                {
                    this.Load(SettingsLocation.CONFIG_FILE_XML_DEFAULT);
                }
                catch
                {
                    // Load threw before it assigned config, so this overwrites the unreadable file
                    // with the defaults still held in memory.
                    this.Save(SettingsLocation.CONFIG_FILE_XML_DEFAULT);
                }
            }

            // An empty or stale LOCATION falls back to the default file, which exists by this
            // point.
            if (string.IsNullOrEmpty(SettingsLocation.LOCATION) || !File.Exists(SettingsLocation.LOCATION))
            {
                SettingsLocation.LOCATION = SettingsLocation.CONFIG_FILE_XML_DEFAULT;
            }

            initializing = false;
        }

        public override void Save(string filePath)
        {
            XmlSerializer ser = new XmlSerializer(typeof(FormatOptions));
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                ser.Serialize(fs, config);
            }
            if (!initializing)
            {
                SettingsLocation.LOCATION = filePath;
            }
        }

        public override void Load(string filePath)
        {
            XmlSerializer ser = new XmlSerializer(typeof(FormatOptions));
            FileStream fs = null;

            try
            {
                using(fs = new FileStream(filePath, FileMode.Open)){
                    config = ser.Deserialize(fs) as FormatOptions;
                }
            }
            catch
            {
                // Every failure, from a missing file to bad XML, comes out as this one message. In
                // that case config is unchanged and LOCATION is not updated.
                throw new Exception("Could not load config from " + filePath + ". Specified path could be either invalid or contains no application configuration settings.");
            }
            if (!initializing)
            {
                SettingsLocation.LOCATION = filePath;
            }
        }

        public override void Reset()
        {
            // Only the in-memory object is reset: no file is written and LOCATION stays as it was.
            config = new FormatOptions();
        }

        public static Boolean CanLoad(string path)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(FormatOptions));
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    FormatOptions test = ser.Deserialize(fs) as FormatOptions;
                }
            }
            catch
            {
                return false;
            }
            return true;

        }

        public override Object Value
        {
            // Returns the live object, so a caller's edits are what the next Save writes.
            get { return config; }
        }
    }
}
