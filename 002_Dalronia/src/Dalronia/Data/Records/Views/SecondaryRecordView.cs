/*
 * Like PrimaryRecordView, it only forwards its context and source to the RecordBase constructor.
 */
namespace Dalronia.Data.Records.Views {
    internal class SecondaryRecordView : RecordBase {
        public SecondaryRecordView(RecordContext context, RecordSource source) : 
                base(context, source) {
        }
    }
}
