using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Dalronia.Publisher;
using PE = Dalronia.Publisher.APEngine;
using Publisher = Dalronia.Publisher;

namespace Dalronia.Xml2PDF.Workstation2009.Utils.ConfigManagement
{
    /// <summary>
    /// Описывает конфигурацию приложения, конфигурацию "форматтера" и объекты механизмов доступа к ним
    /// </summary>
    internal abstract class ConfigProvider
    {
        #region Constants
        /// <summary>
        /// Идентификатор конфигурации "форматтера"
        /// </summary>
        protected ConfigKey key;
        #endregion // Constants

        #region Abstract Members
        public abstract void Save(string fileName);

        public abstract void Load(string fileName);

        public abstract void Reset();

        [System.ComponentModel.Browsable(false)]
        public abstract object Value
        {
            get;
        }
        #endregion // Abstract Members

        #region Static Handlers Dictonaries

        /// <summary>
        /// One validator per key; registering the same key again replaces the earlier check.
        /// </summary>
        private static Dictionary<ConfigKey, ThemeProfile.EnablementTest> validators
            = new Dictionary<ConfigKey, ThemeProfile.EnablementTest>();

        protected static void Register(ConfigKey key, ThemeProfile.EnablementTest check)
        {
            validators[key] = check;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the type registering this key has not had its static
        /// constructor run yet.
        /// </summary>
        public static ThemeProfile.EnablementTest GetValidator(ConfigKey key)
        {
            return validators[key];
        }
        #endregion // Static Handlers Dictonaries

        #region Properies

        /// <summary>
        /// Идентификатор конфигурации "форматтера"
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public ConfigKey Key
        {
            get
            {
                return key;
            }
        }
        #endregion // Properies
    }
    /// <summary>
    /// Описывает механизмы доступа к конфигурации "форматтера".
    /// </summary>
    internal class FormatterConfig : ConfigProvider
    {
        #region Fields
        private Publisher.FormatterSettings config;
        private Publisher.APEngine engine;
        #endregion // Fields
        #region Flags
        /// <summary>
        /// While true, Save and Load leave LastConfigPath untouched, so the startup file does not
        /// count as a user choice.
        /// </summary>
        private bool firstRun;
        #endregion // Flags

        #region Static constructor
        static FormatterConfig()
        {
            ConfigProvider.Register(ConfigKey.FormatterConfig, IsValidConfig);
        }
        #endregion // Static constructor
        #region Constructor
        /// <summary>
        /// Конструктор класса "механизмов доступа к конфигурации"
        /// </summary>
        /// <param name="engine">Запущенный механизм обработки modules.xml файла</param>
        public FormatterConfig(APEngine engine)
        {
            // Инициализация
            key = ConfigKey.FormatterConfig;
            this.engine = engine;
            // Starts from the engine's default configuration; it is what gets written when the
            // user file is missing or unreadable.
            config = this.engine.GetConfiguration(); // Пустая конфигурация

            firstRun = true;

            // Проверяем наличие локального каталога для сохранения локальных файлов конфигурации
            if (!Directory.Exists(AppSettings.DefaultDir))
            {
                Directory.CreateDirectory(AppSettings.DefaultDir);
            }
            // Проверяем наличие файла конфигурации "форматтера"
            // (для пользователя, если его нет, то берется из каталога приложения)
            if (!File.Exists(AppSettings.ConfigPath))
            {
                Save(AppSettings.ConfigPath);
            }
            else
            {
                // Пробуем загрузить конфигурацию, при возникновении исключения,
                // берем конфигурацию из каталога приложения
                try
                {
                    Load(AppSettings.ConfigPath);
                }
                catch
                {
                    // An unreadable config file is overwritten with the defaults, losing its
                    // contents.
                    Save(AppSettings.ConfigPath);
                }
            }
            // Проверка пути использовавшегося порследним
            if (String.IsNullOrEmpty(AppSettings.LastConfigPath) || !File.Exists(AppSettings.LastConfigPath))
            {
                AppSettings.LastConfigPath = AppSettings.ConfigPath;
            }

            firstRun = false;
        }
        #endregion // Constructor

        #region Methods
        /// <summary>
        /// Сохранить конфигурацию приложения в XML файл
        /// </summary>
        /// <param name="fileName">Полное название файла</param>
        public override void Save(string fileName)
        {
            config.Save(fileName, false);
            if (!firstRun)
            {
                AppSettings.LastConfigPath = fileName;
            }
        }

        /// <summary>
        /// Загрузить конфигурацию приложения из XML файла
        /// </summary>
        /// <param name="fileName">Полное название файла</param>
        public override void Load(string fileName)
        {
            try
            {
                // The reader is opened only to fail early if the file cannot be read; the engine
                // reads the file by name itself.
                using (System.Xml.XmlTextReader r = new System.Xml.XmlTextReader(fileName))
                {
                    config = this.engine.GetConfiguration(fileName);
                }
            }
            catch
            {
                // Every failure is rethrown with the same message and the original exception is
                // dropped; LastConfigPath is then left unchanged.
                throw new Exception("Could not load config from " + fileName + ". The path is either invalid or contains no formatter configuration settings.");
            }
            if (!firstRun)
            {
                AppSettings.LastConfigPath = fileName;
            }
        }
        /// <summary>
        /// Загрузить конфигурацию приложения, установленную по усолчанию:
        /// сбросить изменения, загрузить конфигурацию приложения из каталога приложения.
        /// </summary>
        public override void Reset()
        {
            // Only the in-memory configuration is reset; nothing is written to disk until Save.
            config = engine.GetConfiguration();
        }

        public static bool IsValidConfig(string fileName)
        {
            try
            {
                using (XmlTextReader r = new XmlTextReader(fileName))
                {
                    // External entities and DTDs are not resolved while the file is checked.
                    r.XmlResolver = null;
                    // The check loads into a fresh default configuration, so the current settings
                    // stay untouched.
                    APEngine.Instance.GetConfiguration().SetConfiguration(r);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion // Methods
        #region Properies
        public override object Value
        {
            get
            {
                return this.config;
            }
        }
        #endregion // Properies
    }

    /// <summary>
    /// Описывает механизмы доступа к конфигурации приложения.
    /// </summary>
    internal class ApplicationConfigStore : ConfigProvider
    {
        #region Fields
        //Конфигурация приложения
        private ApplicationConfig config = new ApplicationConfig();
        #endregion // Fields
        #region Flags
        //Флаг первого запуска
        private bool firstRun;
        #endregion // Flags
        #region Static Constructor
        static ApplicationConfigStore()
        {
            ConfigProvider.Register(ConfigKey.ApplicationConfig, IsValidConfig);
        }
        #endregion // Static Constructor
        #region Constructor
        /// <summary>
        /// Конструктор класса "механизмов доступа к конфигурации приложения"
        /// </summary>
        public ApplicationConfigStore()
        {
            // Инициализация
            key = ConfigKey.ApplicationConfig;
            // Repeats the field initializer; both give the defaults written when the file is
            // missing.
            config = new ApplicationConfig();
            firstRun = true;

            // Проверяем наличие локального каталога для сохранения локальных файлов конфигурации
            if (!Directory.Exists(AppSettings.DefaultDir))
            {
                Directory.CreateDirectory(AppSettings.DefaultDir);
            }
            // Проверяем наличие файла конфигурации приложения
            // (для пользователя, если его нет, то берется из каталога приложения)
            if (!File.Exists(AppSettings.AppConfigPath))
            {
                Save(AppSettings.AppConfigPath);
            }
            else
            {
                // Пробуем загрузить конфигурацию, при возникновении исключения,
                // берем конфигурацию из каталога приложения
                try
                {
                    Load(AppSettings.AppConfigPath);
                }
                catch
                {
                    // An unreadable application config file is replaced by the defaults.
                    Save(AppSettings.AppConfigPath);
                }
            }
            // Проверка пути использовавшегося порследним
            if (String.IsNullOrEmpty(AppSettings.LastSessionConfigPath) || !File.Exists(AppSettings.LastSessionConfigPath))
            {
                AppSettings.LastSessionConfigPath = AppSettings.AppConfigPath;
            }

            firstRun = false;
        }
        #endregion // Constructor

        #region Methods
        /// <summary>
        /// Сохранить конфигурацию приложения в XML файле
        /// </summary>
        /// <param name="fileName">Полное название файла</param>
        public override void Save(string fileName)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ApplicationConfig));
            // FileMode.Create truncates an existing file, so a failing serialization can leave it
            // incomplete.
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                ser.Serialize(fs, config);
            }
            if (!firstRun)
            {
                AppSettings.LastSessionConfigPath = fileName;
            }
        }
        /// <summary>
        /// Загрузить конфигурацию приложения из XML файла
        /// </summary>
        /// <param name="fileName">Полное название файла</param>
        public override void Load(string fileName)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ApplicationConfig));
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open))
                {
                    config = (ApplicationConfig)ser.Deserialize(fs);
                }
            }
            catch
            {
                throw new Exception("Could not load config from " + fileName + ". Specified path could be either invalid or contains no application configuration settings.");
            }
            if (!firstRun)
            {
                AppSettings.LastSessionConfigPath = fileName;
            }
        }
        /// <summary>
        /// Загрузить конфигурацию приложения, установленную по уолчанию:
        /// сбросить изменения, загрузить конфигурацию приложения из каталога приложения.
        /// </summary>
        public override void Reset()
        {
            config = new ApplicationConfig();
        }

        /// <summary>
        /// Valid means the file deserializes as ApplicationConfig; the values are not checked.
        /// </summary>
        public static bool IsValidConfig(string fileName)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(ApplicationConfig));
                using (FileStream fs = new FileStream(fileName, FileMode.Open))
                {
                    ApplicationConfig ac = (ApplicationConfig)ser.Deserialize(fs);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion // Methods
        #region Properies
        public override object Value
        {
            get
            {
                return this.config;
            }
        }
        #endregion // Properies
    }

}
