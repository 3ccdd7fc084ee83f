/*
 * Adds no members to RecordBase; its constructor passes context and source unchanged to the base
 * constructor.
 */
namespace Dalronia.Data.Records.Views {
    internal class PrimaryRecordView : RecordBase {
        public PrimaryRecordView(RecordContext context, RecordSource source) : 
                base(context, source) {
        }
    }
}
