/*
 * A user control that shows icons for the messages of a MessageSource built from a publisher
 * section. Messages are sorted once at construction: prohibition messages go to a list, and each
 * notice-type message gets an 18-pixel label whose image is loaded from the resource named by the
 * message's Description. The panel shows nothing until the source raises MessagesChanged. On each
 * change it clears its controls, re-adds the labels of visible notices, and adds the red icon only
 * when at least one prohibition is visible.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Dalronia.Dialogs;
using Dalronia.Export.Modes;
using Dalronia.Publisher;
using Message = Dalronia.Export.Modes.Message;

namespace Dalronia.Core.Ui.Controls {
    public partial class NotificationPanel : UserControl {

        private MessageSource messagesSource;

        private  Label redIcon = new System.Windows.Forms.Label()
        {
            Image = (Image)ImageResources.GetImage("Dalronia.Xml2PDF.Workstation2009.Resources.error_16.png"),
            Width = 18
        };
       
        /// <summary>
        /// Labels are created once per notice and reused on every refresh. Only their tooltip,
        /// visibility and docking are reset each time.
        /// </summary>
        private  Dictionary<Message, Label> notifications = new Dictionary<Message, Label>();
        private  List<Message> prohibitionNotifications = new List<Message>();
        private  System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip()
        {
            AutoPopDelay = 30000
        };

        #region .Ctor

        public NotificationPanel(PublisherSection section) {
            
            InitializeComponent();
            messagesSource = new MessageSource(section);
            DoubleBuffered = true;
            SubscribeMessagesSourceChanged();
            // This is the only call to CreateNotifications, so messages that reach the source
            // after construction never get a label or enter the prohibition list.
            CreateNotifications();
        }

        #endregion

        #region SubscribeMessagesSourceChanged

        private void SubscribeMessagesSourceChanged(){
            messagesSource.MessagesChanged += (sender, e) => {
                NotificationChanged();
            };
        }

        #endregion

        #region CreateNotifications

        private void CreateNotifications() {
            foreach (Message message in messagesSource.Messages) {
                switch (message.Kind) {
                    case ExportLevel.Prohibition:
                        prohibitionNotifications.Add(message);
                        break;
                    case ExportLevel.NoticeTypes:
                        Label label = new Label() {
                            Image = (Image)ImageResources.GetImage(message.Description),
                            Width = 18,
                        };
                        // The indexer overwrites, so a message that appears twice keeps only the
                        // last label created for it.
                        notifications[message] = label;
                        break;
                }
            }
        }

        #endregion

        #region CreateRedIcons

        private void CreateRedIcons() {
            // With two visible prohibitions "A" and "B", the tooltip becomes the heading, a blank
            // line, "A", a blank line, then "B". Hidden prohibitions add nothing.
            string text = string.Empty;
            foreach (var notification in prohibitionNotifications) {
                if (notification.IsVisible)
                    text += string.IsNullOrEmpty(text)
                        ? "Formatting and previewing is prohibited:\r\n\r\n" + notification.Text
                        : "\r\n\r\n" + notification.Text;
            }

            redIcon.Dock = DockStyle.Right;
            // The tooltip is reset even when the text is empty, so stale text from an earlier
            // refresh is cleared.
            toolTip.SetToolTip(redIcon, text);
            // With no visible prohibition the icon is not re-added after the Clear in
            // NotificationChanged, so it disappears.
            if (!string.IsNullOrEmpty(text))
                Controls.Add(redIcon);
        }

        #endregion

        #region DisplayNotifications

        private void DisplayNotifications() {
            Label label;
            foreach (Message message in notifications.Keys) {
                // Hidden notices are skipped, and because Controls was just cleared they stay off
                // the panel.
                if (!message.IsVisible) continue;
                label = notifications[message];
                toolTip.SetToolTip(label, message.Text);
                label.Visible = true;
                label.Dock = DockStyle.Right;
                Controls.Add(label);
            }
        }

        #endregion

        #region Notification Changed

        private void NotificationChanged() {
            SuspendLayout();
            // Clear removes the labels without disposing them, which lets the cached labels be
            // added back below.
            Controls.Clear();
            // Notice labels are added before the red icon on every refresh, so the order of the
            // two steps fixes the order of the docked controls.
            DisplayNotifications();
            CreateRedIcons();
            ResumeLayout();
        }

        #endregion
    
        #region Messages Source Properties

        public MessageSource Source {
            get { return messagesSource; }
        }

        #endregion
    }
}
