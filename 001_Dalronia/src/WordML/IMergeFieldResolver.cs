/*
 * Resolves merge field names to values over a sequence of records.
 */
using Dalronia.Text;
using Dalronia.Unicode;
namespace Dalronia.WordML {
    internal interface IMergeFieldResolver {
        string ResolveMergeField(string name);
        int RecordNumber();
        bool NextRecord();
    }
}
