/*
 * Two margin kinds. StackedMargin wraps a TextData stack, and LengthMargin holds a length with
 * star and auto flags. Only StackedMargin supports Stack; LengthMargin throws on both of its
 * accessors, so callers must check the kind before touching Stack.
 */
using System;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;

namespace Dalronia.Formatting {
	public sealed class StackedMargin : Margin {
		public StackedMargin(TextData stack) {
			this.stack = stack;
		}

		public override TextData Stack {
			get { return stack; }
			set { stack = value; }
		}

		public override Margin Clone() {
			// The stack is cloned too, so edits to the copy's stack leave the original's alone.
			return new StackedMargin(stack.Clone());
		}

		private TextData stack;
	}

    public sealed class LengthMargin : Margin {
        public LengthMargin(double length, bool isStar, bool isAuto) {
            this.isStar = isStar;
            this.isAuto = isAuto;
            this.length = length;
        }

        public double Length {
            get { return length; }
            set { length = value; }
        }

        public bool IsAuto {
            get { return isAuto; }
        }

        public bool IsStar {
            get { return isStar; }
        }

        public override string ToString() {
            // Auto wins over star: a margin with both flags prints as "auto" and its length is not
            // shown.
            if (IsAuto)
                return "auto";
            if (isStar)
                return Utils.FormatDouble(length, 2) + "pt*";
            return Utils.FormatDouble(length, 2) + "pt";
        }

        /// <summary>
        /// Returns a new instance, so changing Length on a clone does not change the original.
        /// </summary>
        public override Margin Clone() {
            return new LengthMargin(length, isStar, isAuto);
        }

        public override TextData Stack {
            // Any access throws, whether get or set, because a plain length has no stack.
            get { throw new InvalidOperationException("This is valid only for stackable margins."); }
            set { throw new InvalidOperationException("This is valid only for stackable margins."); }
        }

        private double length;
        private readonly bool isStar;
        private bool isAuto;
    }
}
