/*
 * Represents a visibility expression made of child filters under one mode. Normalize rewrites the
 * four Any and All modes into combinations of Transient, Inverted and Composite, which Operation
 * then names And, Or and Not. Visible checks the child filters, and Equals compares both mode and
 * child set.
 */
using System;
using Dalronia.Collections;

namespace Dalronia.Drawing.OptionalContent {
	internal sealed class VisibilityExpression : IVisibilityFilter, IEquatable<VisibilityExpression> {
		Set<IVisibilityFilter> items;
		ExpressionMode mode;

		internal VisibilityExpression(ExpressionMode mode, params IVisibilityFilter[] filters) {
			this.mode = mode;
			this.items = new Set<IVisibilityFilter>();
			foreach(IVisibilityFilter n in filters) {
				// Null filters are dropped, so a call passing only nulls gives an empty
				// expression.
				if (n != null)
					this.items.Add(n);
			}
		}

		public ExpressionMode Mode {
			get { return mode; }
		}

		public Set<IVisibilityFilter> Items {
			get { return items; }
		}

		/// <summary>
		/// The mode under the name of its PDF operator (/P policy or /VE operator): Transient is
		/// And, Inverted is Or, Composite is Not.
		/// </summary>
		public VisibilityOperation Operation {
			get { return (VisibilityOperation)mode; }
		}

		public void Normalize() {
			switch (mode) {
				case ExpressionMode.AnyOn:
					mode = ExpressionMode.Inverted;
					break;
				case ExpressionMode.AnyOff:
					// AnyOff becomes Not wrapped around an And of the old items.
					var transient = new VisibilityExpression(ExpressionMode.Transient);
					foreach (IVisibilityFilter n in items) {
						transient.items.Add(n);
					}
					mode = ExpressionMode.Composite;
					items = new Set<IVisibilityFilter>();
					items.Add(transient);
					break;
				case ExpressionMode.AllOn:
					mode = ExpressionMode.Transient;
					break;
				case ExpressionMode.AllOff:
					// AllOff becomes Not around an Or of the old items: for items A and B, the
					// node becomes Composite holding a single Inverted child that contains A and
					// B.
					var inverted = new VisibilityExpression(ExpressionMode.Inverted);
					foreach (IVisibilityFilter n in items) {
						inverted.items.Add(n);
					}
					mode = ExpressionMode.Composite;
					items = new Set<IVisibilityFilter>();
					items.Add(inverted);
					break;
				// Modes that are already normalized are left unchanged, so calling Normalize a
				// second time has no effect.
				case ExpressionMode.Transient:
				case ExpressionMode.Inverted:
				case ExpressionMode.Composite:
					break;
				default:
					throw new InvalidOperationException("Unknown expression operation");
			}
		}

		public bool Visible(VisibilityContext context) {
			// Stops at the first filter that reports not visible; an empty item set yields true.
			foreach (IVisibilityFilter n in items) {
				if (!n.Visible(context))
					return false;
			}
			return true;
		}

		public bool Equals(VisibilityExpression other) {
			return other != null && mode == other.mode && items.Equals((object)other.items);
		}

		public enum ExpressionMode {
			AnyOn = 0,
			AnyOff = 1,
			AllOn = 2,
			AllOff = 3,
			Transient = 4,
			Inverted = 5,
			Composite = 6
		}

		/// <summary>
		/// Each member takes its value from ExpressionMode, which is what lets Operation convert
		/// with a plain cast.
		/// </summary>
		public enum VisibilityOperation {
			AnyOn = ExpressionMode.AnyOn,
			AnyOff = ExpressionMode.AnyOff,
			AllOn = ExpressionMode.AllOn,
			AllOff = ExpressionMode.AllOff,
			And = ExpressionMode.Transient,
			Or = ExpressionMode.Inverted,
			Not = ExpressionMode.Composite
		}
	}
}
