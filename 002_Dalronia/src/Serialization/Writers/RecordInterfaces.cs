/*
 * Visitor contract: IRecordVisitor processes records whose type implements RecordBase.
 */
namespace Serialization.Writers {

    public interface RecordBase {
        void Convert<T>(T value);
    }

    public interface IRecordVisitor<T> where T : RecordBase {
        void Process(T record);
    }
}
