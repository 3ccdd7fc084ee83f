/*
 * Lets the user view and edit two configuration sets, application and formatter, in a property
 * grid, with a path combo box showing the file that the selected set is bound to. The constructor
 * builds the controls, wires their handlers, fills the per-scope lookup tables, then loads both
 * settings objects and selects the formatter scope. All buttons and grid edits act on the shared
 * selectedConfig and save to the path held in comboBoxConfig.FocusStyle.Text. createFilters must
 * run before createReaders, because setting Kind there reads tabNames and pathStorages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Configuration;
using Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement;
using Dalronia.Xml2PDF.Workstation.Utils;

namespace Dalronia.Xml2PDF.Workstation.Controls.ConfigManagement
{
    class ConfigurationPanel : UserControl
    {
        /// <summary>
        /// The settings object that every handler acts on. Handlers dereference it without a check,
        /// so it must be set, which happens when createReaders assigns Kind.
        /// </summary>
        private ConfigSetting selectedConfig = null;
        /// <summary>
        /// Holds the application settings first and the formatter settings second; the Kind setter
        /// scans this list to find the entry for a scope.
        /// </summary>
        private List<ConfigSetting> configList = new List<ConfigSetting>();
        /// <summary>
        /// Maps each scope to the same objects held in configList, for direct lookup by
        /// GetConfigObject.
        /// </summary>
        private Dictionary<ConfigScope, ConfigSetting> configReaders =
            new Dictionary<ConfigScope, ConfigSetting>();
        /// <summary>
        /// This table and the three below are filled in createFilters for the two scopes only;
        /// looking up any other scope throws KeyNotFoundException.
        /// </summary>
        private Dictionary<ConfigScope, Utils.FileDialogs.OpenPurpose> openFilters =
            new Dictionary<ConfigScope, Utils.FileDialogs.OpenPurpose>();
        private Dictionary<ConfigScope, Utils.FileDialogs.SavePurpose> saveFilters =
            new Dictionary<ConfigScope, Utils.FileDialogs.SavePurpose>();
        private Dictionary<ConfigScope, string> tabNames =
            new Dictionary<ConfigScope, string>();
        private Dictionary<ConfigScope, Utils.SettingsHelper.RecentListKind> pathStorages =
            new Dictionary<ConfigScope, Utils.SettingsHelper.RecentListKind>();
        /// <summary>
        /// Raised only after a property grid edit has already been saved to the bound file.
        /// </summary>
        public event EventHandler ConfigChanged;

        public ConfigurationPanel()
            : base()
        {
            // The controls must exist before createEventHandlers attaches handlers to them.
            InitializeComponent();
            createEventHandlers();
            createFilters();
            createReaders();
        }

        private void createFilters()
        {
            openFilters[ConfigScope.ApplicationConfig] = Utils.FileDialogs.OpenPurpose.ApplicationSettingsFile;
            openFilters[ConfigScope.FormatterConfig] = Utils.FileDialogs.OpenPurpose.FormattingSettingsFile;
            saveFilters[ConfigScope.ApplicationConfig] = Utils.FileDialogs.SavePurpose.ApplicationConfig;
            saveFilters[ConfigScope.FormatterConfig] = Utils.FileDialogs.SavePurpose.FormattingConfig;
            tabNames[ConfigScope.ApplicationConfig] = "Application Configuration";
            tabNames[ConfigScope.FormatterConfig] = "Formatter Configuration";
            pathStorages[ConfigScope.ApplicationConfig] = Utils.SettingsHelper.RecentListKind.ApplicationConfig;
            pathStorages[ConfigScope.FormatterConfig] = Utils.SettingsHelper.RecentListKind.FormatterConfig;
        }

        /// <summary>
        /// Each settings object first loads from its current path; if that load throws, it loads
        /// from a fallback path instead. An exception from the fallback load escapes the
        /// constructor.
        /// </summary>
        private void createReaders()
        {
            ApplicationConfigSetting config = new ApplicationConfigSetting();
            FormatterConfigSetting formatElem = new FormatterConfigSetting(Dalronia.Publisher.APEngine.Instance);
            try
            {
                config.Load(SettingsHelper.CurrentApplicationConfigPath);
            }
            catch
            {
                config.Load(SettingsHelper.PreferencesPath);
            }
            try
            {
                formatElem.Load(SettingsHelper.CurrentFormatterConfigPath);
            }
            catch
            {
                formatElem.Load(SettingsHelper.DefaultConfigPath);
            }
            configList.Add(config);
            configList.Add(formatElem);
            configReaders[ConfigScope.ApplicationConfig] = config;
            configReaders[ConfigScope.FormatterConfig] = formatElem;
            // Selecting the formatter scope fills the grid, combo box and recent list, so the
            // panel opens on the formatter settings.
            Kind = ConfigScope.FormatterConfig;
            RefreshForSelected();
        }

        private void createEventHandlers()
        {
            // Asks for a new file name, resets the selected settings, writes them to that file and
            // rebinds the combo box to it; cancelling leaves everything unchanged.
            buttonCreateNewConfig.Click += delegate(object sender, EventArgs e)
            {
                string newConfigFileName = SaveConfigFileCreationDialog();
                if (string.IsNullOrEmpty(newConfigFileName)) return;
                this.selectedConfig.Reset();
                this.selectedConfig.Save(newConfigFileName);
                comboBoxConfig.FocusStyle.Text = newConfigFileName;
                propertyGridConfiguration.SelectedObject = this.selectedConfig.Value;
            };
            buttonOpenConfig.Click += delegate(object sender, EventArgs e)
            {
                string usedFileName = OpenConfigFileOpenDialog();
                // An empty name or a file that no longer exists is ignored without a message.
                if (string.IsNullOrEmpty(usedFileName) || !File.Exists(usedFileName)) return;
                try
                {
                    this.selectedConfig.Load(usedFileName);
                }
                catch (Exception ex)
                {
                    // A failed load keeps the previous bound path and grid object.
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                comboBoxConfig.FocusStyle.Text = usedFileName;
                propertyGridConfiguration.SelectedObject = this.selectedConfig.Value;
            };
            // Writes the current values under a new name and binds to it; the grid is not
            // refreshed because the values are unchanged.
            buttonDuplicate.Click += delegate(object sender, EventArgs e)
            {
                string usedFileName = SaveConfigFileCreationDialog();
                if (string.IsNullOrEmpty(usedFileName)) return;
                this.selectedConfig.Save(usedFileName);
                comboBoxConfig.FocusStyle.Text = usedFileName;
            };
            // Overwrites the currently bound file with the reset values; no dialog is shown.
            buttonResetConfig.Click += delegate(object sender, EventArgs e)
            {
                this.selectedConfig.Reset();
                this.selectedConfig.Save(comboBoxConfig.FocusStyle.Text);
                propertyGridConfiguration.SelectedObject = this.selectedConfig.Value;
            };
            // Every grid edit is saved at once to the bound file before listeners are told.
            propertyGridConfiguration.PropertyValueChanged += delegate(object sender, PropertyValueChangedEventArgs e)
            {
                this.selectedConfig.Save(comboBoxConfig.FocusStyle.Text);
                ConfigChanged(this, EventArgs.Empty);
            };
            // The recent list is refilled each time the dropdown opens, so entries added by the
            // dialogs appear.
            comboBoxConfig.DropDown += delegate(object sender, EventArgs e)
            {
                SwitchRecentFilesHistory(this.selectedConfig.Key);
            };
            comboBoxConfig.SelectionChangeCommitted += delegate(object sender, EventArgs e)
            {
                try
                {
                    // Loads the chosen recent entry. The grid is refreshed below even when the
                    // load fails.
                    this.selectedConfig.Load(comboBoxConfig.SelectedItem.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                propertyGridConfiguration.SelectedObject = this.selectedConfig.Value;
            };
        }

        /// <summary>
        /// Returns an empty string on cancel, an empty name or a missing file; otherwise it records
        /// the file in the recent list for the selected scope.
        /// </summary>
        private string OpenConfigFileOpenDialog()
        {
            Utils.FileDialogs.OpenResult ofd = Utils.FileDialogs.ShowOpenDialog(openFilters[selectedConfig.Key]);
            if (ofd.DialogResult != DialogResult.OK || string.IsNullOrEmpty(ofd.FileName) || !File.Exists(ofd.FileName)) return string.Empty;
            Utils.SettingsHelper.AddRecentItem(pathStorages[selectedConfig.Key], ofd.FileName);
            return ofd.FileName;
        }

        private string SaveConfigFileCreationDialog()
        {
            // The saving policy always comes from the application settings, whichever scope is
            // selected, and that object's Value must be an ApplicationConfig for the cast.
            Utils.FileDialogs.SaveResult sfd = Utils.FileDialogs.ShowSaveDialog(saveFilters[selectedConfig.Key], ((ApplicationConfig)GetConfigObject(ConfigScope.ApplicationConfig)).SavingPolicy );
            if (sfd.DialogResult != DialogResult.OK || string.IsNullOrEmpty(sfd.FileName)) return string.Empty;
            Utils.SettingsHelper.AddRecentItem(pathStorages[selectedConfig.Key], sfd.FileName);
            return sfd.FileName;
        }

        /// <summary>
        /// Sets the combo box placeholder, validator and display formatter for the selected scope,
        /// then binds it to that scope's current path.
        /// </summary>
        private void RefreshForSelected()
        {
            comboBoxConfig.FocusStyle.DefaultText = tabNames[selectedConfig.Key];
            comboBoxConfig.FocusStyle.Validator = ConfigSetting.GetValidator( selectedConfig.Key );
            comboBoxConfig.FocusStyle.Formatter = new Utils.ThemeColors.TextFormatter(Utils.SettingsHelper.ToDisplayName);
            switch (selectedConfig.Key)
            {
                case ConfigScope.ApplicationConfig:
                    comboBoxConfig.FocusStyle.Text = SettingsHelper.CurrentApplicationConfigPath;
                    return;
                case ConfigScope.FormatterConfig:
                    comboBoxConfig.FocusStyle.Text = SettingsHelper.CurrentFormatterConfigPath;
                    return;
            }
        }

        /// <summary>
        /// Replaces the combo box items with the recent paths stored for the given scope.
        /// </summary>
        private void SwitchRecentFilesHistory( ConfigScope value )
        {
            Utils.SettingsHelper.FillRecentItems(pathStorages[value], comboBoxConfig);
        }

        #region Accessors

        /// <summary>
        /// Returns the Value of the settings object for the scope; an unknown scope throws
        /// KeyNotFoundException.
        /// </summary>
        public object GetConfigObject(ConfigScope config)
        {
            return configReaders[config].Value;
        }

        #endregion

        /// <summary>
        /// Rebinds the grid to the selected settings so changes made outside the grid become
        /// visible.
        /// </summary>
        public void RefreshPropertyGrid()
        {
            this.propertyGridConfiguration.SelectedObject = selectedConfig.Value;
        }

        /// <summary>
        /// Writes the selected settings to the path currently shown as bound.
        /// </summary>
        public void SaveCurrentConfig()
        {
            this.selectedConfig.Save(comboBoxConfig.FocusStyle.Text);
        }

        /// <summary>
        /// A value that no entry in configList matches leaves the selection and view unchanged.
        /// </summary>
        public Utils.ConfigManagement.ConfigScope Kind
        {
            get
            {
                return selectedConfig.Key;
            }
            set
            {
                foreach (ConfigSetting current in configList)
                {
                    if (current.Key != value) continue;
                    this.selectedConfig = current;
                    RefreshForSelected();
                    this.propertyGridConfiguration.SelectedObject = current.Value;
                    SwitchRecentFilesHistory(value);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Owns the tooltip component so that Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PropertyGrid propertyGridConfiguration;
        private System.Windows.Forms.ToolTip propertyGridConfigurationToolTip;
        private Ui.Controls.BrowseButton buttonCreateNewConfig;
        private Ui.Controls.BrowseButton buttonOpenConfig;
        private Ui.Controls.BrowseButton buttonDuplicate;
        private PathComboBox comboBoxConfig;
        private Ui.Controls.BrowseButton buttonResetConfig;

        /// <summary>
        /// Lays out the grid filling the top, the path combo box along the bottom left, and four
        /// small buttons anchored bottom right.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationPanel));
            this.propertyGridConfiguration = new System.Windows.Forms.PropertyGrid();
            this.buttonCreateNewConfig = new Ui.Controls.BrowseButton();
            this.propertyGridConfigurationToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonOpenConfig = new Ui.Controls.BrowseButton();
            this.buttonDuplicate = new Ui.Controls.BrowseButton();
            this.buttonResetConfig = new Ui.Controls.BrowseButton();
            this.comboBoxConfig = new PathComboBox();
            this.SuspendLayout();
            // 
            // propertyGridConfiguration
            // 
            this.propertyGridConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGridConfiguration.Location = new System.Drawing.Point(3, 0);
            this.propertyGridConfiguration.Name = "propertyGridConfiguration";
            this.propertyGridConfiguration.SelectedObject = this.buttonCreateNewConfig;
            this.propertyGridConfiguration.Size = new System.Drawing.Size(436, 225);
            this.propertyGridConfiguration.TabIndex = 3;
            this.propertyGridConfiguration.ToolbarVisible = false;
            // 
            // buttonCreateNewConfig
            // 
            this.buttonCreateNewConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCreateNewConfig.BackColor = System.Drawing.SystemColors.Control;
            this.buttonCreateNewConfig.Image = ((System.Drawing.Image)(resources.GetObject("buttonCreateNewConfig.Image")));
            this.buttonCreateNewConfig.Location = new System.Drawing.Point(337, 231);
            this.buttonCreateNewConfig.Name = "buttonCreateNewConfig";
            this.buttonCreateNewConfig.Size = new System.Drawing.Size(21, 21);
            this.buttonCreateNewConfig.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonCreateNewConfig.TabIndex = 10;
            this.propertyGridConfigurationToolTip.SetToolTip(this.buttonCreateNewConfig, "Create new config...");
            // 
            // buttonOpenConfig
            // 
            this.buttonOpenConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpenConfig.BackColor = System.Drawing.SystemColors.Control;
            this.buttonOpenConfig.Image = ((System.Drawing.Image)(resources.GetObject("buttonOpenConfig.Image")));
            this.buttonOpenConfig.Location = new System.Drawing.Point(364, 231);
            this.buttonOpenConfig.Name = "buttonOpenConfig";
            this.buttonOpenConfig.Size = new System.Drawing.Size(21, 21);
            this.buttonOpenConfig.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonOpenConfig.TabIndex = 10;
            this.propertyGridConfigurationToolTip.SetToolTip(this.buttonOpenConfig, "Open config...");
            // 
            // buttonDuplicate
            // 
            this.buttonDuplicate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDuplicate.BackColor = System.Drawing.SystemColors.Control;
            this.buttonDuplicate.Image = ((System.Drawing.Image)(resources.GetObject("buttonDuplicate.Image")));
            this.buttonDuplicate.Location = new System.Drawing.Point(388, 231);
            this.buttonDuplicate.Name = "buttonDuplicate";
            this.buttonDuplicate.Size = new System.Drawing.Size(21, 21);
            this.buttonDuplicate.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonDuplicate.TabIndex = 10;
            this.propertyGridConfigurationToolTip.SetToolTip(this.buttonDuplicate, "Duplicate config...");
            // 
            // buttonResetConfig
            // 
            this.buttonResetConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonResetConfig.BackColor = System.Drawing.SystemColors.Control;
            this.buttonResetConfig.Image = ((System.Drawing.Image)(resources.GetObject("buttonResetConfig.Image")));
            this.buttonResetConfig.Location = new System.Drawing.Point(415, 231);
            this.buttonResetConfig.Name = "buttonResetConfig";
            this.buttonResetConfig.Size = new System.Drawing.Size(21, 21);
            this.buttonResetConfig.Style = Crownwood.DotNetMagic.Painting.VisualStyle.Standard;
            this.buttonResetConfig.TabIndex = 12;
            this.propertyGridConfigurationToolTip.SetToolTip(this.buttonResetConfig, "Reset current config to factory settings");
            // 
            // comboBoxConfig
            // 
            this.comboBoxConfig.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxConfig.BackColor = System.Drawing.Color.LightGray;
            this.comboBoxConfig.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxConfig.ForeColor = System.Drawing.SystemColors.WindowText;
            this.comboBoxConfig.FormattingEnabled = true;
            this.comboBoxConfig.Location = new System.Drawing.Point(3, 231);
            this.comboBoxConfig.Name = "comboBoxConfig";
            this.comboBoxConfig.Size = new System.Drawing.Size(328, 21);
            this.comboBoxConfig.TabIndex = 11;
            this.comboBoxConfig.Text = "Configuration File";
            //
            // ConfigurationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonResetConfig);
            this.Controls.Add(this.comboBoxConfig);
            this.Controls.Add(this.buttonDuplicate);
            this.Controls.Add(this.buttonOpenConfig);
            this.Controls.Add(this.buttonCreateNewConfig);
            this.Controls.Add(this.propertyGridConfiguration);
            this.MinimumSize = new System.Drawing.Size(0, 250);
            this.Name = "ConfigurationControl";
            this.Size = new System.Drawing.Size(439, 256);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
