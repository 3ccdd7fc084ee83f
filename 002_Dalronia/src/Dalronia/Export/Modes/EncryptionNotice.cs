/*
 * A notice that is visible only when the section's security settings hold a user or owner
 * password; Evaluate recomputes this and signals the change.
 */
namespace Dalronia.Export.Modes {
  internal class EncryptionNotice : Message {
    private Dalronia.Publisher.PublisherSection section;

    public EncryptionNotice(Dalronia.Publisher.PublisherSection section) : base(ExportLevel.NoticeTypes, NoticeCategory.Encryption) {
      this.Text = "Output document will be encrypted.";
      this.section = section;
    }

    public override void Evaluate() {
      // A null or empty password counts as absent.
      IsVisible = !string.IsNullOrEmpty(section.Security.UserPassword) || !string.IsNullOrEmpty(section.Security.OwnerPassword);
      RaiseChanged();
    }
  }
}
