/*
 * Hosts two configuration providers, application and formatter, and lets the user edit the
 * selected one in a property grid while a combo box holds the file path it belongs to. Constructor
 * order matters: the lookup tables must be filled before loading, because loading selects the
 * formatter kind and that selection reads the caption and recent-file tables. Button handlers pick
 * a file through dialogs, load or save the current provider, update the combo box text and rebind
 * the grid. Each grid edit is saved at once to the path in the combo box and then raises
 * ConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalronia.Xml2PDF.Workstation2009.Controls.ConfigManagement
{
    internal partial class ConfigManagementControl : UserControl
    {
        /// <summary>
        /// Provider shown in the grid. It is assigned only by the SelectedKind setter, and every
        /// handler reads it.
        /// </summary>
        private Utils.ConfigManagement.ConfigProvider currentProvider;

        /// <summary>
        /// SelectedKind searches this list by key, while GetConfigObject uses providersByKey. After
        /// LoadConfigurations both hold the same two stores.
        /// </summary>
        private readonly List<Utils.ConfigManagement.ConfigProvider>
            providers = new List<Utils.ConfigManagement.ConfigProvider>();

        private readonly Dictionary<Utils.ConfigManagement.ConfigKey, Utils.ConfigManagement.ConfigProvider>
            providersByKey = new Dictionary<Utils.ConfigManagement.ConfigKey, Utils.ConfigManagement.ConfigProvider>();

        /// <summary>
        /// These four tables map each key to its open-dialog purpose, save-dialog kind, combo
        /// caption and recent-file kind. A key missing from any of them makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Utils.ConfigManagement.ConfigKey, Utils.FileDialogs.FileChooserPurpose>
            chooserPurposes = new Dictionary<Utils.ConfigManagement.ConfigKey, Utils.FileDialogs.FileChooserPurpose>();

        private readonly Dictionary<Utils.ConfigManagement.ConfigKey, Utils.FileDialogs.SaveDialogKind>
            saveDialogKinds = new Dictionary<Utils.ConfigManagement.ConfigKey, Utils.FileDialogs.SaveDialogKind>();

        private readonly Dictionary<Utils.ConfigManagement.ConfigKey, string> captions =
            new Dictionary<Utils.ConfigManagement.ConfigKey, string>();

        private readonly Dictionary<Utils.ConfigManagement.ConfigKey, Utils.AppSettings.PdfTargetKind>
            settingKinds = new Dictionary<Utils.ConfigManagement.ConfigKey, Utils.AppSettings.PdfTargetKind>();

        private EventHandler configChanged;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigManagementControl()
        {
            // InitializeMaps must precede LoadConfigurations, since selecting a kind there reads
            // captions and settingKinds.
            InitializeComponent();
            AttachEventHandlers();
            InitializeMaps();
            LoadConfigurations();
        }

        private void InitializeMaps()
        {
            chooserPurposes[Utils.ConfigManagement.ConfigKey.ApplicationConfig] =
                Utils.FileDialogs.FileChooserPurpose.ApplicationConfig;
            chooserPurposes[Utils.ConfigManagement.ConfigKey.FormatterConfig] =
                Utils.FileDialogs.FileChooserPurpose.FormatterConfig;
            saveDialogKinds[Utils.ConfigManagement.ConfigKey.ApplicationConfig] =
                Utils.FileDialogs.SaveDialogKind.ApplicationConfig;
            saveDialogKinds[Utils.ConfigManagement.ConfigKey.FormatterConfig] =
                Utils.FileDialogs.SaveDialogKind.FormatterConfig;
            captions[Utils.ConfigManagement.ConfigKey.ApplicationConfig] = "Application Configuration";
            captions[Utils.ConfigManagement.ConfigKey.FormatterConfig] = "Formatter Configuration";
            settingKinds[Utils.ConfigManagement.ConfigKey.ApplicationConfig] = Utils.AppSettings.PdfTargetKind.ApplicationConfig;
            settingKinds[Utils.ConfigManagement.ConfigKey.FormatterConfig] = Utils.AppSettings.PdfTargetKind.FormatterConfig;
        }

        private void LoadConfigurations()
        {
            Utils.ConfigManagement.ApplicationConfigStore applicationStore =
                new Utils.ConfigManagement.ApplicationConfigStore();
            Utils.ConfigManagement.FormatterConfig formatterStore =
                new Utils.ConfigManagement.FormatterConfig(Dalronia.Publisher.APEngine.DefaultConfig);

            // If the stored path fails to load for any reason, the default path is loaded instead.
            // An exception from that second load is not caught here and leaves the constructor.
            try
            {
                applicationStore.Load(Utils.AppSettings.ApplicationConfigPath);
            }
            catch
            {
                applicationStore.Load(Utils.AppSettings.DefaultApplicationConfigPath);
            }
            try
            {
                formatterStore.Load(Utils.AppSettings.FormatterConfigPath);
            }
            catch
            {
                formatterStore.Load(Utils.AppSettings.DefaultFormatterConfigPath);
            }

            providers.Add(applicationStore);
            providers.Add(formatterStore);

            providersByKey[Utils.ConfigManagement.ConfigKey.ApplicationConfig] = applicationStore;
            providersByKey[Utils.ConfigManagement.ConfigKey.FormatterConfig] = formatterStore;
            // The setter makes the formatter store current, updates and fills the combo box and
            // binds the grid. UpdateComboBox then runs a second time.
            SelectedKind = Utils.ConfigManagement.ConfigKey.FormatterConfig;

            UpdateComboBox();
        }

        private void AttachEventHandlers()
        {
            buttonCreateNewConfig.Click += OnCreateNewConfigClick;
            buttonOpenConfig.Click += OnOpenConfigClick;
            buttonDuplicate.Click += OnDuplicateClick;
            buttonResetConfig.Click += OnResetConfigClick;
            propertyGridConfiguration.PropertyValueChanged +=
                OnPropertyValueChanged;
            comboBoxConfig.DropDown += OnComboBoxDropDown;
            comboBoxConfig.SelectionChangeCommitted += OnComboBoxSelectionCommitted;
        }

        private void OnCreateNewConfigClick(object sender, EventArgs e)
        {
            String fileName = ChooseSaveFileName();
            if (String.IsNullOrEmpty(fileName))
                return;

            // Reset comes before Save, so the new file holds default values. OnDuplicateClick is
            // the path that keeps the current values.
            currentProvider.Reset();
            currentProvider.Save(fileName);

            // The new path becomes the target of later grid edits, resets and SaveCurrent.
            comboBoxConfig.Profile.Text = fileName;

            propertyGridConfiguration.SelectedObject =
                currentProvider.Value;
        }

        private void OnOpenConfigClick(object sender, EventArgs e)
        {
            // An empty result means the dialog was cancelled, returned no name, or named a file
            // that does not exist.
            String fileName = ChooseExistingFileName();

            if (String.IsNullOrEmpty(fileName))
                return;

            if (!System.IO.File.Exists(fileName))
                return;

            // On a load error the message is shown, and the combo box and grid keep the current
            // file name.
            try
            {
                currentProvider.Load(fileName);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            comboBoxConfig.Profile.Text = fileName;

            propertyGridConfiguration.SelectedObject =
                currentProvider.Value;
        }

        private void OnDuplicateClick(object sender, EventArgs e)
        {
            String fileName = ChooseSaveFileName();
            if (String.IsNullOrEmpty(fileName))
                return;

            // Writes the current values under the new name and retargets the combo box. The grid
            // still shows the same object, so it is not rebound.
            currentProvider.Save(fileName);

            comboBoxConfig.Profile.Text = fileName;
        }

        private void OnResetConfigClick(object sender, EventArgs e)
        {
            currentProvider.Reset();
            // Overwrites the file currently named in the combo box with the reset values.
            currentProvider.Save(comboBoxConfig.Profile.Text);

            propertyGridConfiguration.SelectedObject =
                currentProvider.Value;
        }

        private void OnPropertyValueChanged(object sender, EventArgs e)
        {
            // Saving happens before subscribers are notified, so they see the file already
            // written.
            currentProvider.Save(comboBoxConfig.Profile.Text);
            if (configChanged != null)
                configChanged(this, EventArgs.Empty);
        }

        private void OnComboBoxDropDown(object sender, EventArgs e)
        {
            FillComboBox(currentProvider.Key);
        }

        private void OnComboBoxSelectionCommitted(object sender, EventArgs e)
        {
            try
            {
                // The selected item's text is used as the path. After a load error the message is
                // shown, but the grid is still rebound to whatever Value the provider holds.
                currentProvider.Load(comboBoxConfig.SelectedItem.ToString());
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }

            propertyGridConfiguration.SelectedObject =
                currentProvider.Value;
        }

        /// <summary>
        /// Event that signals when the configuration changes.
        /// </summary>
        public event EventHandler ConfigChanged
        {
            add
            {
                // These accessors combine subscribers into the private delegate that
                // OnPropertyValueChanged invokes. A null delegate means there are no subscribers.
                configChanged = (EventHandler)Delegate.Combine(configChanged, value);
            }
            remove
            {
                configChanged = (EventHandler)Delegate.Remove(configChanged, value);
            }
        }

        private String ChooseExistingFileName()
        {
            Utils.FileDialogs.FileChooserDialog dialog =
                Utils.FileDialogs.ShowFileChooser(chooserPurposes[currentProvider.Key]);
            // Cancel, an empty name and a missing file all return String.Empty, which callers
            // treat as no choice. Only an accepted name is added to the recent files for the
            // current kind.
            if ((dialog.DialogResult !=
                System.Windows.Forms.DialogResult.OK) ||
                String.IsNullOrEmpty(dialog.FileName) ||
                (!System.IO.File.Exists(dialog.FileName)))
                return String.Empty;

            Utils.AppSettings.AddRecentFile(settingKinds[currentProvider.Key],
                dialog.FileName);
            return dialog.FileName;
        }

        private String ChooseSaveFileName()
        {
            // The saving policy always comes from the application configuration, even when the
            // formatter kind is current.
            Utils.FileDialogs.SaveDialog dialog =
                Utils.FileDialogs.ShowSaveDialog(saveDialogKinds[currentProvider.Key],
                ((Utils.ConfigManagement.ApplicationConfig)GetConfigObject(Utils.ConfigManagement.ConfigKey.ApplicationConfig)).SavingPolicy);
            // Unlike ChooseExistingFileName, this does not require the file to exist yet.
            if ((dialog.DialogResult !=
                System.Windows.Forms.DialogResult.OK) ||
                String.IsNullOrEmpty(dialog.FileName))
                return String.Empty;

            Utils.AppSettings.AddRecentFile(settingKinds[currentProvider.Key],
                dialog.FileName);
            return dialog.FileName;
        }

        private void UpdateComboBox()
        {
            // The caption, enablement check and path shortener are set for the current key before
            // the text. A key with no case below leaves the previous text in place.
            comboBoxConfig.Profile.DefaultText = captions[currentProvider.Key];
            comboBoxConfig.Profile.EnablementCheck =
                Utils.ConfigManagement.ConfigProvider.GetValidator(currentProvider.Key);
            comboBoxConfig.Profile.TextTransform =
                new Utils.ThemeProfile.TextMapper(Utils.AppSettings.ShortenPath);
            switch (currentProvider.Key)
            {
                case Utils.ConfigManagement.ConfigKey.ApplicationConfig:
                    comboBoxConfig.Profile.Text = Utils.AppSettings.ApplicationConfigPath;
                    break;
                case Utils.ConfigManagement.ConfigKey.FormatterConfig:
                    comboBoxConfig.Profile.Text = Utils.AppSettings.FormatterConfigPath;
                    break;
            }
        }

        private void FillComboBox(Utils.ConfigManagement.ConfigKey kind)
        {
            // Fills the combo box with the recent files for the current provider's kind.
            // OnComboBoxDropDown calls this each time the list opens, so the entries are reread
            // every time.
            Utils.AppSettings.FillRecentFiles(settingKinds[currentProvider.Key], comboBoxConfig);
        }

        /// <summary>
        /// Object that represents the configuration data.
        /// </summary>
        public Object GetConfigObject(Utils.ConfigManagement.ConfigKey key)
        {
            // Throws KeyNotFoundException for a key that LoadConfigurations did not register.
            return providersByKey[key].Value;
        }

        /// <summary>
        /// Shows the current configuration in the property grid.
        /// </summary>
        public void RefreshSelection()
        {
            propertyGridConfiguration.SelectedObject =
                currentProvider.Value;
        }

        /// <summary>
        /// Called to save current config.
        /// </summary>
        public void SaveCurrent()
        {
            // Writes to the same path that resets and grid edits use: the combo box text.
            currentProvider.Save(comboBoxConfig.Profile.Text);
        }

        /// <summary>
        /// Type of configuration to show.
        /// </summary>
        public Utils.ConfigManagement.ConfigKey SelectedKind
        {
            get
            {
                return currentProvider.Key;
            }
            set
            {
                // For a provider whose key matches, this makes it current, updates the combo box,
                // rebinds the grid and refills the recent files. A key with no provider changes
                // nothing.
                foreach (Utils.ConfigManagement.ConfigProvider provider in providers)
                {
                    if (provider.Key == value)
                    {
                        currentProvider = provider;

                        UpdateComboBox();

                        propertyGridConfiguration.SelectedObject =
                            provider.Value;

                        FillComboBox(value);
                    }
                }
            }
        }
    }
}
