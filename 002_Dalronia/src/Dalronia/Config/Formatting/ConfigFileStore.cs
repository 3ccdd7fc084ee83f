using System;
using System.IO;
using System.Xml;
using Dalronia.Dialogs;
using Dalronia.Publisher;

namespace Dalronia.Config.Formatting
{
    /// <summary>
    /// Settings provider for the formatter configuration: holds the engine's PublisherSection and
    /// keeps it in a configuration file. The engine gives the default configuration and reads a
    /// configuration file by name.
    /// </summary>
    public class ConfigFileStore : SettingsProvider
    {
        private PublisherSection config;
        private readonly APEngine engine;
        /// <summary>
        /// True only while the constructor runs, so the first Save or Load does not change the
        /// current formatter configuration path.
        /// </summary>
        private bool initializing;

        static ConfigFileStore()
        {
            RegisterConverter(ExportKind.Formatter, new ThemeStyle.TextFilter(CanLoad));
        }

        public ConfigFileStore(APEngine engine)
        {
            key = ExportKind.Formatter;
            this.engine = engine;
            // Starts from the engine's default configuration; it is what gets written when the
            // default file is missing or unreadable.
            config = engine.GetConfiguration();
            initializing = true;

            if (!Directory.Exists(SettingsLocation.APPLICATION_DEFAULT_DIR))
            {
                Directory.CreateDirectory(SettingsLocation.APPLICATION_DEFAULT_DIR);
            }
            if (!File.Exists(Resources2.DefaultConfigPath))
            {
                Save(Resources2.DefaultConfigPath);
            }
            else
            {
                try
                {
                    Load(Resources2.DefaultConfigPath);
                }
                catch
                {
                    // An unreadable default file is overwritten with the defaults.
                    Save(Resources2.DefaultConfigPath);
                }
            }

            if (string.IsNullOrEmpty(Resources2.CurrentFormatterConfigPath) || !File.Exists(Resources2.CurrentFormatterConfigPath))
            {
                Resources2.CurrentFormatterConfigPath = Resources2.DefaultConfigPath;
            }

            initializing = false;
        }

        public override void Save(string fileName)
        {
            config.Save(fileName, false);
            if (!initializing)
            {
                Resources2.CurrentFormatterConfigPath = fileName;
            }
        }

        public override void Load(string fileName)
        {
            try
            {
                // The reader is opened only to fail early if the file cannot be read; the engine
                // reads the file by name itself.
                using (XmlTextReader reader = new XmlTextReader(fileName))
                {
                    config = engine.GetConfiguration(fileName);
                }
            }
            catch
            {
                throw new Exception("Could not load config from " + fileName + ". The path is either invalid or contains no formatter configuration settings.");
            }
            if (!initializing)
            {
                Resources2.CurrentFormatterConfigPath = fileName;
            }
        }

        /// <summary>
        /// Resets the configuration in memory to the engine's defaults; Save must follow to keep it.
        /// </summary>
        public override void Reset()
        {
            config = engine.GetConfiguration();
        }

        /// <summary>
        /// Whether the file reads as a formatter configuration: it is loaded into a fresh default
        /// configuration, so the current settings stay untouched. False on any exception.
        /// </summary>
        public static bool CanLoad(string fileName)
        {
            try
            {
                using (XmlTextReader reader = new XmlTextReader(fileName))
                {
                    // External entities and DTDs are not resolved while the file is checked.
                    reader.XmlResolver = null;
                    APEngine.Instance.GetConfiguration().Load(reader);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override object Value
        {
            get { return config; }
        }
    }
}
