/*
 * Contract for a running checksum. Bytes or values are fed in through Update, the result is read
 * from Value, and Reset clears the state.
 */
namespace Archive.Checksums {

    public interface IChecksum {
        long Value { get; }
        void Reset();
        void Update(int value);
        void Update(byte[] buffer);
        void Update(byte[] buffer, int offset, int count);
    }
}
