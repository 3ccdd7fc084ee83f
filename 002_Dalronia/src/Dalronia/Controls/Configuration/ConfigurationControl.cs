/*
 * A WinForms user control for viewing and editing two settings providers, one for the application
 * and one for the formatter. A property grid shows the selected provider's values, a path combo
 * box holds the file path, and four buttons create, open, duplicate and reset a config file.
 * Construction builds the controls, wires the handlers, fills per-kind lookup tables, then loads
 * both providers (with fallback paths) and selects the formatter provider. Mode chooses which
 * provider is current, and every handler works on that provider. The combo box text is the file
 * that grid edits, Reset and SaveCurrent write to.
 */
using Ui.Rendering;
using Ui.Controls;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dalronia.Dialogs;
using Dalronia.Config.Formatting;
using Dalronia.Publisher;
using ConfigComboBox = Dalronia.Core.Ui.Controls.PathComboBox;

namespace Dalronia.Controls.Configuration
{
    public class ConfigurationControl : UserControl
    {
        #region Private members

        /// <summary>
        /// Holds both providers; Mode searches this list to switch the current one.
        /// </summary>
        private List<SettingsProvider> configs = new List<SettingsProvider>();
        /// <summary>
        /// The provider that every button, grid edit and combo-box event acts on. Mode sets it, and
        /// it stays null until InitializeConfigs sets Mode.
        /// </summary>
        private SettingsProvider current;
        private IContainer components;
        /// <summary>
        /// Used only by GetSettings, so callers can read either provider's values no matter which
        /// one is current.
        /// </summary>
        private Dictionary<ExportKind, SettingsProvider> configsByKind = new Dictionary<ExportKind, SettingsProvider>();

        /// <summary>
        /// This map and the three below are keyed by current.Key and filled in InitializeMaps. A
        /// Key with no entry makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<ExportKind, DialogHelper.OpenFileKind> openKinds = new Dictionary<ExportKind, DialogHelper.OpenFileKind>();
        private Dictionary<ExportKind, DialogHelper.SaveFileKind> saveKinds = new Dictionary<ExportKind, DialogHelper.SaveFileKind>();
        private Dictionary<ExportKind, string> titles = new Dictionary<ExportKind, string>();

        private Dictionary<ExportKind, Resources2.PathKind> pathKinds = new Dictionary<ExportKind, Resources2.PathKind>();

        private PropertyGrid propertyGridConfiguration;
        private ToolTip toolTip;
        private ThemedButton buttonCreateNewConfig;
        private ThemedButton buttonOpenConfig;
        private ThemedButton buttonDuplicate;
        private ConfigComboBox comboBoxConfig;
        private ThemedButton buttonResetConfig;

        #endregion

        #region .ctor
        public ConfigurationControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the handlers subscribe to controls that
            // InitializeComponent creates; a null field here would throw.
            AttachHandlers();

            // The maps must be filled before InitializeConfigs, because setting Mode reads
            // titles and pathKinds through UpdateComboBox and FillComboBox.
            InitializeMaps();
            InitializeConfigs();
        }

        #region Event Handling

        /// <summary>
        /// Starts with an empty handler so that configChanged can be invoked without a null check
        /// even when no one has subscribed to Changed.
        /// </summary>
        private event EventHandler configChanged = (sender, e) => { };

        public event EventHandler Changed
        {
            add { configChanged += value; }
            remove { configChanged -= value; }
        }

        #endregion

        private void InitializeMaps()
        {
            openKinds[ExportKind.Application] = DialogHelper.OpenFileKind.AppConfigFile;
            openKinds[ExportKind.Formatter] = DialogHelper.OpenFileKind.FormatConfigFile;

            saveKinds[ExportKind.Application] = DialogHelper.SaveFileKind.AppConfigOutput;
            saveKinds[ExportKind.Formatter] = DialogHelper.SaveFileKind.FormatConfigOutput;

            titles[ExportKind.Application] = "Application Configuration";
            titles[ExportKind.Formatter] = "Formatter Configuration";

            pathKinds[ExportKind.Application] = Resources2.PathKind.ApplicationConfig;
            pathKinds[ExportKind.Formatter] = Resources2.PathKind.FormatterConfig;
        }

        /// <summary>
        /// Initializes config collection.
        /// </summary>
        private void InitializeConfigs()
        {
            XmlSettingsStore appConfig = new XmlSettingsStore();
            ConfigFileStore formatterConfig = new ConfigFileStore(APEngine.Instance);

            // Loading app config.
            try
            {
                // If loading the current path throws for any reason, the catch loads the fallback
                // path instead. An exception from the fallback load is not caught and leaves the
                // constructor.
                appConfig.Load(Resources2.CurrentApplicationConfigPath);
            }
            catch
            {
                appConfig.Load(Resources2.PreferencesPath);
            }

            // Loading formatter config.
            try
            {
                formatterConfig.Load(Resources2.CurrentFormatterConfigPath);
            }
            catch
            {
                formatterConfig.Load(Resources2.DefaultConfigPath);
            }

            // Collection of all configuration obj.
            configs.Add(appConfig);
            // Mode scans this list and does not stop at the first match, so if two providers
            // shared a Key the later one would end up current.
            configs.Add(formatterConfig);

            // Collection: kind -> config
            configsByKind[ExportKind.Application] = appConfig;
            // Every ExportKind used by the maps and GetSettings needs an entry here, or the
            // dictionary lookups throw.
            configsByKind[ExportKind.Formatter] = formatterConfig;

            // Set default configuration.

            Mode = ExportKind.Formatter;
            // Called again after Mode already updated the combo box, which resets its text
            // to the configured formatter path.
            UpdateComboBox();
        }

        private void AttachHandlers()
        {
            // Does nothing if the save dialog is cancelled. Otherwise the in-memory provider is
            // reset to factory values and written to the new file, and the previous file is left
            // as it was.
            buttonCreateNewConfig.Click += (sender, e) =>
            {
                string path = SaveConfigPath();
                if (string.IsNullOrEmpty(path)) { return; }

                // Reset comes before Save, so the new file holds factory settings rather than a
                // copy of the current values.
                current.Reset();

                // Saving factory settings 
                // and creating new config file.
                current.Save(path);

                // Update file path in combo box.
                comboBoxConfig.ThemeStyle.Text = path;

                // Update property grid.
                propertyGridConfiguration.SelectedObject = current.Value;
            };

            buttonOpenConfig.Click += (sender, e) =>
            {
                string path = OpenConfigPath();
                // OpenConfigPath already rejects missing files; a file removed after the dialog
                // closed is also skipped here.
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) { return; }

                try
                {
                    // Loading config into current one.
                    current.Load(path);
                }
                catch (Exception ex)
                {
                    // On a failed load the error is shown and the combo box and grid keep their
                    // previous path and values.
                    MessageBox.Show(
                        ex.Message,
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                // Update file path in combo box.
                comboBoxConfig.ThemeStyle.Text = path;

                propertyGridConfiguration.SelectedObject = current.Value;
            };

            // Writes the current values unchanged to a new file and points the combo box at it, so
            // later grid edits and resets go to the copy. The grid is not reassigned because the
            // values did not change.
            buttonDuplicate.Click += (sender, e) =>
            {
                string path = SaveConfigPath();
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }
                current.Save(path);
                comboBoxConfig.ThemeStyle.Text = path;

            };

            // Overwrites the file named in the combo box with factory settings. No confirmation is
            // asked.
            buttonResetConfig.Click += (sender, e) =>
            {
                current.Reset();
                current.Save(comboBoxConfig.ThemeStyle.Text);
                propertyGridConfiguration.SelectedObject = current.Value;
            };

            // Each single property edit saves the whole provider to the combo box path before
            // listeners of Changed are told.
            propertyGridConfiguration.PropertyValueChanged += (sender, e) =>
            {
                current.Save(comboBoxConfig.ThemeStyle.Text);
                configChanged(this, EventArgs.Empty);
            };

            // Repopulates the list of recent paths for the current kind each time the list opens,
            // so paths added by the dialogs appear.
            comboBoxConfig.DropDown += (sender, e) =>
            {
                FillComboBox(current.Key);
            };

            comboBoxConfig.SelectionChangeCommitted += (sender, e) =>
            {
                try
                {
                    // The grid is reassigned below whether or not Load threw.
                    current.Load(comboBoxConfig.SelectedItem.ToString());
                }

                catch (Exception ex)
                {
                    MessageBox.Show(
                        ex.Message,
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                propertyGridConfiguration.SelectedObject = current.Value;
            };
        }

        #region Open/Save dialogs

        private string OpenConfigPath()
        {
            // Returns an empty string when the dialog is cancelled, returns no name, or names a
            // file that does not exist; otherwise it returns the chosen path.
            DialogHelper.OpenDialogResult result = DialogHelper.ShowOpenDialog(openKinds[current.Key]);
            if (result.DialogResult != DialogResult.OK
                || string.IsNullOrEmpty(result.FileName)
                || !File.Exists(result.FileName))
            {
                return string.Empty;
            }

            // The path is recorded as recent before the caller loads it, so a file that then fails
            // to load still appears in the list.
            Resources2.AddRecent(pathKinds[current.Key], result.FileName);
            return result.FileName;
        }

        private string SaveConfigPath()
        {
            // The application settings must be a FormatOptions, or the cast throws. This holds
            // even when the formatter provider is current. Existence is not checked here because
            // the file may be new.
            DialogHelper.SaveDialogResult result = DialogHelper.ShowSaveDialog(saveKinds[current.Key],
                ((FormatOptions)GetSettings(ExportKind.Application)).SaveOptions);

            if (result.DialogResult != DialogResult.OK || string.IsNullOrEmpty(result.FileName))
            {
                return string.Empty;
            }

            Resources2.AddRecent(pathKinds[current.Key], result.FileName);
            return result.FileName;
        }

        #endregion

        private void UpdateComboBox()
        {
            comboBoxConfig.ThemeStyle.DefaultText = titles[current.Key];
            // The combo box rules follow the current kind, so they must be refreshed on every
            // switch of Mode.
            comboBoxConfig.ThemeStyle.EnabledRule = SettingsProvider.GetConverter(current.Key);
            comboBoxConfig.ThemeStyle.TextConverter = new ThemeStyle.TextTransform(Resources2.FormatPath);

            // The switch resets the displayed path to the stored current path for the kind. Any
            // other Key leaves the text as it was.
            switch (current.Key)
            {
                case ExportKind.Application:
                    comboBoxConfig.ThemeStyle.Text = Resources2.CurrentApplicationConfigPath;
                    break;
                case ExportKind.Formatter:
                    comboBoxConfig.ThemeStyle.Text = Resources2.CurrentFormatterConfigPath;
                    break;
            }
        }

        private void FillComboBox(ExportKind value)
        {
            // The list is chosen by current.Key; the value argument is not read.
            Resources2.FillComboBox(pathKinds[current.Key], comboBoxConfig);
        }

        #region Public

        
        public object GetSettings(ExportKind kind)
        {
            // Throws KeyNotFoundException for a kind not registered in InitializeConfigs.
            return configsByKind[kind].Value;
        }

        /// <summary>
        /// Updates property grid. Call it after you update config state.
        /// </summary>
        public void ReloadSettings()
        {
            propertyGridConfiguration.SelectedObject = current.Value;
        }

        public void SaveCurrent()
        {
            // Writes to whatever path the combo box shows, in the same way as grid edits do.
            current.Save(comboBoxConfig.ThemeStyle.Text);
        }
        /// <summary>
        /// Gets or sets current configuration type.
        /// </summary>
        public ExportKind Mode
        {
            get { return current.Key; }
            // A value that no provider has leaves current, the combo box and the grid unchanged.
            set
            {
                // Current representation for the selected config.
                foreach (SettingsProvider config in configs)
                {
                    // UpdateComboBox runs after current is assigned because it reads current.Key.
                    // The grid is then refreshed and the recent-path list refilled.
                    if (config.Key == value)
                    {
                        current = config;
                        UpdateComboBox();
                        propertyGridConfiguration.SelectedObject = config.Value;
                        FillComboBox(value);
                    }
                }
            }
        }

        #endregion

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Creates the child controls with fixed positions, sizes and anchors. The grid's initial
        /// SelectedObject is replaced when InitializeConfigs sets Mode.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigurationControl));
            this.propertyGridConfiguration = new PropertyGrid();
            this.buttonCreateNewConfig = new ThemedButton();
            this.toolTip = new ToolTip(this.components);
            this.buttonOpenConfig = new ThemedButton();
            this.buttonDuplicate = new ThemedButton();
            this.buttonResetConfig = new ThemedButton();
            this.comboBoxConfig = new ConfigComboBox();
            this.SuspendLayout();
            // 
            // propertyGridConfiguration
            // 
            this.propertyGridConfiguration.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.propertyGridConfiguration.Location = new Point(3, 0);
            this.propertyGridConfiguration.Name = "propertyGridConfiguration";
            this.propertyGridConfiguration.SelectedObject = this.buttonCreateNewConfig;
            this.propertyGridConfiguration.Size = new Size(436, 225);
            this.propertyGridConfiguration.TabIndex = 3;
            this.propertyGridConfiguration.ToolbarVisible = false;
            // 
            // buttonCreateNewConfig
            // 
            this.buttonCreateNewConfig.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCreateNewConfig.BackColor = SystemColors.Control;
            this.buttonCreateNewConfig.Image = (Image)resources.GetObject("buttonCreateNewConfig.Image");
            this.buttonCreateNewConfig.Location = new Point(337, 231);
            this.buttonCreateNewConfig.Name = "buttonCreateNewConfig";
            this.buttonCreateNewConfig.Size = new Size(21, 21);
            this.buttonCreateNewConfig.Style = VisualStyle.Office2007Silver;
            this.buttonCreateNewConfig.TabIndex = 10;
            this.toolTip.SetToolTip(this.buttonCreateNewConfig, "Create new config...");
            // 
            // buttonOpenConfig
            // 
            this.buttonOpenConfig.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOpenConfig.BackColor = SystemColors.Control;
            this.buttonOpenConfig.Image = (Image)resources.GetObject("buttonOpenConfig.Image");
            this.buttonOpenConfig.Location = new Point(364, 231);
            this.buttonOpenConfig.Name = "buttonOpenConfig";
            this.buttonOpenConfig.Size = new Size(21, 21);
            this.buttonOpenConfig.Style = VisualStyle.Office2007Silver;
            this.buttonOpenConfig.TabIndex = 10;
            this.toolTip.SetToolTip(this.buttonOpenConfig, "Open config...");
            // 
            // buttonDuplicate
            // 
            this.buttonDuplicate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonDuplicate.BackColor = SystemColors.Control;
            this.buttonDuplicate.Image = (Image)resources.GetObject("buttonDuplicate.Image");
            this.buttonDuplicate.Location = new Point(388, 231);
            this.buttonDuplicate.Name = "buttonDuplicate";
            this.buttonDuplicate.Size = new Size(21, 21);
            this.buttonDuplicate.Style = VisualStyle.Office2007Silver;
            this.buttonDuplicate.TabIndex = 10;
            this.toolTip.SetToolTip(this.buttonDuplicate, "Duplicate config...");
            // 
            // buttonResetConfig
            // 
            this.buttonResetConfig.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonResetConfig.BackColor = SystemColors.Control;
            this.buttonResetConfig.Image = (Image)resources.GetObject("buttonResetConfig.Image");
            this.buttonResetConfig.Location = new Point(415, 231);
            this.buttonResetConfig.Name = "buttonResetConfig";
            this.buttonResetConfig.Size = new Size(21, 21);
            this.buttonResetConfig.Style = VisualStyle.Office2007Silver;
            this.buttonResetConfig.TabIndex = 12;
            this.toolTip.SetToolTip(this.buttonResetConfig, "Reset current config to factory settings");
            // 
            // comboBoxConfig
            // 
            this.comboBoxConfig.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.comboBoxConfig.BackColor = Color.LightGray;
            this.comboBoxConfig.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBoxConfig.ForeColor = SystemColors.WindowText;
            this.comboBoxConfig.FormattingEnabled = true;
            this.comboBoxConfig.Location = new Point(3, 231);
            this.comboBoxConfig.Name = "comboBoxConfig";
            this.comboBoxConfig.Size = new Size(328, 21);
            this.comboBoxConfig.TabIndex = 11;
            this.comboBoxConfig.Text = "Configuration File";
            // 
            // ConfigurationControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.buttonResetConfig);
            this.Controls.Add(this.comboBoxConfig);
            this.Controls.Add(this.buttonDuplicate);
            this.Controls.Add(this.buttonOpenConfig);
            this.Controls.Add(this.buttonCreateNewConfig);
            this.Controls.Add(this.propertyGridConfiguration);
            this.MinimumSize = new Size(0, 250);
            this.Name = "ConfigurationControl";
            this.Size = new Size(439, 256);
            this.ResumeLayout(false);
        }
    }
}
