/*
 * Declares hashing, equality and conversion to a string, either for a whole string or for a
 * start-and-length segment of a StringBuilder, char array or string. Every Equals overload
 * compares that value or segment against a whole string.
 */
using System.Text;

namespace Dalronia.Collections {
    internal interface IStringSegmentComparer {
        int GetHashCode(string value);
        bool Equals(string value, string other);
        string Materialize(string value);
        int GetHashCode(StringBuilder value, int start, int length);
        bool Equals(StringBuilder value, int start, int length, string other);
        string Materialize(StringBuilder value, int start, int length);
        int GetHashCode(char[] value, int start, int length);
        bool Equals(char[] value, int start, int length, string other);
        string Materialize(char[] value, int start, int length);
        int GetHashCode(string value, int start, int length);
        bool Equals(string value, int start, int length, string other);
        string Materialize(string value, int start, int length);
    }
}
