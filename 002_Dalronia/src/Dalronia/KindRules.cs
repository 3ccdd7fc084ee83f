/*
 * Classifies node kinds and models an ordered chain of doubles made of a head value and an
 * optional tail list. Chains are built by the Create overloads, which drop zeros, skip null or
 * empty inputs and reuse one shared empty instance, or they are read from a TokenReader by
 * TryParse. Comparison, equality, hashing and printing all walk the values with the private
 * TryNext cursor, which starts at -2 and skips a zero head.
 */
namespace Dalronia {
    using System;
    using System.Collections.Generic;

    static class KindRules {
        /// <summary>
        /// Only the four listed kinds count as known; n1FB0 and any other value return false.
        /// </summary>
        public static bool IsKnownKind(NodeKind kind) {
            switch ( kind ) {
                case NodeKind.n35FB:
                case NodeKind.n35FC:
                case NodeKind.n35FE:
                case NodeKind.n35FF:
                    return true;
                case NodeKind.n1FB0:
                default:
                    return false;
            }
        }
    }

    class DoubleChain
        : IComparable<DoubleChain> {
        /// <summary>
        /// Shared empty chain with head 0 and no tail; IsNullOrEmpty recognises emptiness only by
        /// reference to this instance.
        /// </summary>
        private static readonly DoubleChain EmptyChain = new DoubleChain(0);

        private readonly double head;
        /// <summary>
        /// Left null by the single-value constructor.
        /// </summary>
        private readonly List<double> tail;

        internal DoubleChain(double head) {
            this.head = head;
        }
        internal DoubleChain(double head, List<double> tail) {
            this.head = head;
            this.tail = tail;
        }

        public static DoubleChain Create(double head) {
            if ( head == 0 ) {
                return EmptyChain;
            }
            return new DoubleChain(head);
        }
        /// <summary>
        /// Concatenates by keeping left's head and building a tail of left's tail, then right's
        /// head, then right's tail; e.g. [1;2] and [3;4] give head 1, tail [2,3,4]. A null or empty
        /// side returns the other chain itself, without copying.
        /// </summary>
        public static DoubleChain Create(DoubleChain left, DoubleChain right) {
            if ( IsNullOrEmpty(left) ) {
                if ( IsNullOrEmpty(right) ) {
                    return EmptyChain;
                }
                return right;
            }
            if ( IsNullOrEmpty(right) ) {
                return left;
            }
            List<double> tail = new List<double>(
                Utils.Count(left.tail) + 1 + Utils.Count(right.tail));

            Utils.AddRange(tail, left.tail);
            tail.Add(right.head);
            Utils.AddRange(tail, right.tail);

            return new DoubleChain(left.head, tail);
        }
        /// <summary>
        /// Appending zero returns left unchanged; appending to a null or empty chain starts a new
        /// single-value chain.
        /// </summary>
        public static DoubleChain Create(DoubleChain left, double value) {
            if ( IsNullOrEmpty(left) ) {
                if ( value == 0 ) {
                    return EmptyChain;
                }
                return new DoubleChain(value);
            }
            if ( value == 0 ) {
                return left;
            }
            List<double> tail = new List<double>(
                Utils.Count(left.tail) + 1);

            Utils.AddRange(tail, left.tail);
            tail.Add(value);

            return new DoubleChain(left.head, tail);
        }
        /// <summary>
        /// position starts at 0 and is passed by reference through every reader call. n3433 must
        /// succeed before the first value; if it succeeds again after that value, the loop reads
        /// more values and stops once n3433 fails after a nonzero value.
        /// </summary>
        public static bool TryParse(TokenReader reader, out DoubleChain result) {
            int position = 0; 
            double first;
        
            if ( reader.n3433(ref position) &&
                reader.n3432(ref position, out first) ) { 
                if (reader.n3433(ref position)) {
                    double next;
                    List<double> tail = new List<double>();
                    while ( true ) {
                        if ( ! reader.n3432(ref position, out next) ) {
                            // A failed value read inside the loop fails the whole parse and
                            // discards the values gathered so far.
                            result = null;
                            return false;
                        }
                        // Zero values are dropped, and a zero first value is replaced by the first
                        // nonzero one, so 0, 4, 5 gives head 4, tail [5].
                        if ( next != 0 ) {
                            if (first == 0) first = next;
                            else tail.Add(next);
                            if ( ! reader.n3433(ref position)) break;
                        }
                    }
                    result = new DoubleChain(first, tail);
                    return true;
                }
                result = new DoubleChain(first);
                return true;
            }
            result = null;
            return false;
        }

        public static DoubleChain Empty {
            get { return EmptyChain; }
        }
        public static bool IsNullOrEmpty(DoubleChain other) {
            return (object) other == null 
                    || (object) EmptyChain    == (object ) other;
        }

        /// <summary>
        /// index -2 means before the head; reading the head moves it to -1, and each later step
        /// moves it to the next tail slot. A zero head is not returned and reading falls through to
        /// the tail. When nothing is left, value stays 0.
        /// </summary>
        private bool TryNext(ref int index, out double value) {
            value = 0;
            if (index == -2) {
                value = head;
                ++index;
            
                if ( value != 0 )  return true;
            }
            if ( index < Utils.Count(tail) - 1 ) {
                ++index; 
                value = tail[index];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares value by value; a chain that runs out contributes 0, so [1] against [1;2]
        /// compares 0 with 2 at the second step and returns -1. The loop stops at the first
        /// difference or when both chains are exhausted.
        /// </summary>
        public int CompareTo(DoubleChain other) {
            if ((object)other == null) throw 
                new ArgumentNullException("index");
            int index = -2, 
                otherIndex = -2,
                result= 0;
            while (result == 0) {
                double value, otherValue; 
                bool hasValue = TryNext(ref index, out value),
                     hasOtherValue = other.TryNext(ref otherIndex, out otherValue);
                if ( !hasValue && !hasOtherValue ) 
                    break;
                result = value.CompareTo(otherValue);
            }
            return result;
        }
        public bool Equals(DoubleChain other) { 
            if (Object.ReferenceEquals(other, null))
                return false;
            if (Object.ReferenceEquals(other, this))
                return true;

            // Equality means the comparison walk finds no difference.
            return CompareTo(other) == 0; 
        }
        public override bool Equals(Object obj) { return Equals(obj as DoubleChain); }
        public override int GetHashCode() {
            int hash = 0; 
            double value;
            int i = -2;
            while( TryNext(ref i, out value)) { 
                // XOR ignores order, so the same values in any order give the same hash.
                hash ^= value.GetHashCode(); 
            }
            
            return hash;
        }
        public override string ToString() {
            int i = -2;
            double value;

            if (TryNext(ref i, out value)) {
                TextBuilder builder = new TextBuilder();
                builder.Append(value);
                while (TryNext(ref i, out value)) {
                    builder.Append("; ");
                    builder.Append(value);
                }
                return builder.ToString();
            }
            // A chain with no values to walk prints as "0".
            return "0";
        }
    }
}
