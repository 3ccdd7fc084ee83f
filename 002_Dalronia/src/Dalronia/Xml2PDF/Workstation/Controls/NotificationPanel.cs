/*
 * Shows notification icons in a small panel. Each visible message of kind Optimized gets its own
 * icon label with its text as tooltip, and all visible Formatter messages share one warning label
 * whose tooltip joins their texts. The labels are built once in the constructor from the
 * MessageCollection. After that, every Changed event of the collection clears the panel and
 * re-adds the labels of the messages that are visible at that moment.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Dalronia.Publisher;
using Dalronia.Xml2PDF.Workstation.Utils;
using Dalronia.Xml2PDF.Workstation.Utils.Messages;

using Message = Dalronia.Xml2PDF.Workstation.Utils.Messages.Message;

namespace Dalronia.Xml2PDF.Workstation.Controls
{
    /// <summary>
    /// Represents a visual information panel that remains attached to main form.
    /// </summary>
    internal partial class NotificationPanel : UserControl
    {
        #region Constructor

        /// <summary>
        /// Default instance constructor.
        /// </summary>
        public NotificationPanel(PublisherConfigurationSection configuration)
        {
            // Nothing is shown until the collection first raises Changed, because the constructor
            // only sorts messages into labels and never runs the rebuild.
            InitializeComponent();

            messageLogic = new MessageCollection(configuration);

            this.DoubleBuffered = true;

            Init_Messaging();

            UpdateMessages();
        }

        #endregion Constructor

        #region Property

        /// <summary>
        /// Gets the collection of messages shown by the panel.
        /// </summary>
        public MessageCollection Notifier
        {
            get { return messageLogic; }
        }

        #endregion Property

        #region Fields

        MessageCollection               messageLogic;
        Label                           iePreviewLabel = new Label() { Image = (Image)ImageLoader.LoadBitmap(SettingsHelper.WarnIconResource), Width = 18 };
        Dictionary<Message, Label>      messageLabels = new Dictionary<Message, Label>();
        List<Message>                   formatterMessages = new List<Message>();
        /// <summary>
        /// An AutoPopDelay of 30000 ms keeps a tooltip up for 30 seconds, long enough to read the
        /// joined formatter texts.
        /// </summary>
        ToolTip                         toolTip = new ToolTip() { AutoPopDelay = 30000 };

        #endregion Fields

        #region Init Routine

        private void Init_Messaging()
        {
            messageLogic.Changed += 
                (sender, args) => 
                    {
                        NotificatePanel_MessageLogicChanged(sender, args);
                    };
        }

        private void UpdateMessages()
        {
            foreach (var item in messageLogic.Messages)
            {
                // Kinds other than Formatter and Optimized are ignored. An Optimized message's
                // Title is the image resource to load, and the indexer replaces the label of a
                // repeated message rather than throwing.
                switch (item.Kind)
                {
                    case MessageKind.Formatter:
                        formatterMessages.Add(item);
                        break;

                    case MessageKind.Optimized:

                        Label optimizedMessage = new Label()
                                {
                                    Image = (Image)ImageLoader.LoadBitmap(item.Title),
                                    Width = 18
                                };

                        messageLabels[item] = optimizedMessage;

                        break;
                }
            }
        }

        #endregion Init Routine

        #region Messaging Routine

        void CreateIeMessage()
        {
            string fullMessage = string.Empty;

            foreach (Message msg in formatterMessages)
            {
                if (!msg.IsVisible) continue;

                // The header goes in front of the first visible text only. Example: visible texts
                // A and B give the header, a blank line, A, a blank line, then B.
                fullMessage += 
                        string.IsNullOrEmpty(fullMessage) ?
                                "Formatting and previewing is prohibited:\r\n\r\n" + msg.Text :
                                "\r\n\r\n" + msg.Text;
            }

            iePreviewLabel.Dock = DockStyle.Right;
            toolTip.SetToolTip(iePreviewLabel, fullMessage);

            // The tooltip is set even when the text is empty, but the label is added only when at
            // least one formatter message is visible.
            if (!string.IsNullOrEmpty(fullMessage))
                Controls.Add(iePreviewLabel);
        }

        void ShowMessages()
        {
            foreach (var msg in messageLabels.Keys)
            {
                if (!msg.IsVisible) continue;

                Label label = messageLabels[msg];
                toolTip.SetToolTip(label, msg.Text);

                label.Visible = true;
                label.Dock = DockStyle.Right;

                Controls.Add(label);
            }
        }

        #endregion Messaging Routine

        #region MessageLogic Members

        void NotificatePanel_MessageLogicChanged(object sender, EventArgs e)
        {
            // Controls.Clear removes the labels without disposing them, so the same Label objects
            // are re-added on each rebuild. Suspending layout makes the clear and the re-adds lay
            // out only once.
            SuspendLayout();

            Controls.Clear();

            ShowMessages();

            CreateIeMessage();

            ResumeLayout();
        }

        #endregion MessageLogic Members
    }
}
