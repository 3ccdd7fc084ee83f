/*
 * Represents a two-operand arithmetic node over attribute values and evaluates it to a length.
 * Resolve resolves both operands and folds the node into a single LengthValue when both results
 * are LengthValue instances whose units fit the operator. Otherwise it returns a node that still
 * needs evaluation. The three ToLength overloads do the same arithmetic after converting each
 * operand to a LengthValue, and they yield a unitless NaN when the units cannot be combined.
 * GetAbsolute builds on the baseName ToLength overload, and ToString prints the tree in infix
 * form, bracketing the right operand only where the operators need it.
 */
namespace Dalronia.Xml
{
	#region Using directives

	using System;
	using System.Text;

	#endregion

	/// <summary>
	/// This class represents an arithmetic expression.
	/// </summary>
	/// 
	/// <remarks>
	/// <h4><font color="#008000">Overview</font></h4> 
	/// <para>
	/// An arithmetic expression is a combination of operands (values) and operators.
	/// </para>
	/// </remarks>
	internal class BinaryExpression : FO.IAttributeValue
	{
		#region Constructors

		/// <summary>
		/// Either operand may be null. Resolve treats a null right operand as a unary form, the
		/// ToLength overloads treat a null left operand as one, and ToString prints nothing when
		/// left is null.
		/// </summary>
		public BinaryExpression(FO.IAttributeValue leftOperand, FO.IAttributeValue rightOperand, BinaryOperator operation): base()
		{
			left = leftOperand;
			right = rightOperand;
			this.operation = operation;
		}

		#endregion

		#region public override string ToString()

		/// <summary> 
		/// Get string representation of the object.
		/// </summary> 
		public override string ToString()
		{
			// Output is written as the left operand, then the operator, then the right operand.
			// The left operand is never bracketed, and when left is null nothing is appended, so
			// the result is an empty string.
			StringBuilder text = new StringBuilder();
			
			if (left != null)
			{
				switch (operation)
				{
					// Addition writes its right operand bare, whatever operator that operand
					// holds.
					case BinaryOperator.Add:
						
						text.Append(left);
						text.Append(" + ");
						text.Append(right);
						
						break;

					case BinaryOperator.Subtract:
						
						text.Append(left);
						text.Append(" - ");
						
						// Right-hand sums, differences and modulo are bracketed, so a - (b + c) is
						// not printed as a - b + c, which would read as (a - b) + c.
						if (right is BinaryExpression && 
							(((BinaryExpression)right).operation == BinaryOperator.Add || 
							((BinaryExpression)right).operation == BinaryOperator.Subtract || 
							((BinaryExpression)right).operation == BinaryOperator.Modulo))
						{
							text.Append("(");
							text.Append(right);
							text.Append(")");							
						}
						else
						{
							text.Append(right);
						}
						
						break;

					case BinaryOperator.Divide:
					
						text.Append(left);
						text.Append(" / ");
						
						// After a division any binary right operand is bracketed, because a / (b *
						// c) differs from a / b * c.
						if (right is BinaryExpression)
						{
							text.Append("(");
							text.Append(right);
							text.Append(")");
						}
						else
						{
							text.Append(right);
						}
						
						break;
					
					case BinaryOperator.Modulo:
						
						text.Append(left);
						text.Append(" mod ");
						
						// Modulo brackets any binary right operand in the same way as division,
						// e.g. a mod (b + c).
						if (right is BinaryExpression)
						{
							text.Append("(");
							text.Append(right);
							text.Append(")");
						}
						else
						{
							text.Append(right);
						}
						
						break;
					
					case BinaryOperator.Multiply:
						
						text.Append(left);
						text.Append(" * ");

						// Products and quotients on the right are written bare, e.g. a * b / c,
						// while sums, differences and modulo get brackets, e.g. a * (b + c).
						if (right is BinaryExpression && 
							! (((BinaryExpression)right).operation == BinaryOperator.Multiply || 
							((BinaryExpression)right).operation == BinaryOperator.Divide))
						{
							text.Append("(");
							text.Append(right);
							text.Append(")");
						}
						else
						{
							text.Append(right);
						}
						
						break;
				}
			}
			
			return text.ToString();
		}

		#endregion
		#region Properties

		/// <summary>
		/// Left operand
		/// </summary>
		public FO.IAttributeValue Left
		{
			get
			{
				return left;
			}
		}

		/// <summary>
		/// Right operand
		/// </summary>
		public FO.IAttributeValue Right
		{
			get
			{
				return right;
			}
		}

		/// <summary>
		/// The <see cref="Dalronia.Xml.BinaryExpression.BinaryOperator" /> of the expression
		/// </summary>
		public BinaryOperator Operation
		{
			get
			{
				return operation;
			}
		}

		#endregion
		#region [FO.IAttributeValue] Interface Methods

		int FO.IAttributeValue.Type
		{
			get
			{
				return -1;
			}
		}

		FO.IAttributeValue FO.IAttributeValue.Resolve(IContext context)
		{
			// With no right operand the node is unary. Add returns the resolved left operand.
			// Subtract negates the left operand only when it already is a LengthValue, so 5 Point
			// gives -5 Point. Every other case stays unresolved.
			if (this.right == null)
			{
				if (operation == BinaryOperator.Add)
				{
					return this.left.Resolve(context);
				}
				else if (operation == BinaryOperator.Subtract && this.left is LengthValue)
				{
					LengthValue numericValue = (LengthValue)this.left;
					return new LengthValue(-numericValue.Value, numericValue.Unit);
				}
				else
				{
					return this;
				}
			}
			else
			{
				// Both operands are resolved first. A null left stays null, which fails the type
				// test below, so this node is returned unchanged.
				FO.IAttributeValue left = this.left == null ? null : this.left.Resolve(context);
				FO.IAttributeValue right = this.right.Resolve(context);

				if (left != null && left is LengthValue && right != null && right is LengthValue)
				{
					LengthValue leftNumericValue = (LengthValue)left;
					LengthValue rightNumericValue = (LengthValue)right;
					
					// NaN on either side takes precedence over every unit rule and gives a
					// unitless NaN.
					if (Double.IsNaN(leftNumericValue.Value) || Double.IsNaN(rightNumericValue.Value))
					{
						return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
					}
					
					// Each case returns a folded value only when the units are compatible. A break
					// leads to a new node built from the resolved operands.
					switch (operation)
					{
						case BinaryOperator.Add:
							if (leftNumericValue.Unit == rightNumericValue.Unit)
							{
								return new LengthValue(
									leftNumericValue.Value + 
									rightNumericValue.Value,
									leftNumericValue.Unit);
							}
							break;
						
						case BinaryOperator.Subtract:
							
							// Equal units subtract directly. A unitless zero on the left negates
							// the right operand and keeps its unit, so 0 - 3 Point gives -3 Point.
							if (leftNumericValue.Unit == rightNumericValue.Unit)
							{
								return new LengthValue(
									leftNumericValue.Value - 
									rightNumericValue.Value,
									leftNumericValue.Unit);
							}
							else if(leftNumericValue.Unit == LengthValue.LengthUnit.None && 
								leftNumericValue.Value == 0)
							{
								return new LengthValue(
									-rightNumericValue.Value,
									rightNumericValue.Unit);
							}
							break;
						
						case BinaryOperator.Multiply:

							// A unitless factor takes the other operand's unit, so 2 * 3 Point
							// gives 6 Point. Two unitless operands give a unitless product, and
							// two operands that both carry units do not fold.
							if (leftNumericValue.Unit == LengthValue.LengthUnit.None)
							{
								return new LengthValue(
									leftNumericValue.Value *
									rightNumericValue.Value,
									rightNumericValue.Unit);
							}
							else if(rightNumericValue.Unit == LengthValue.LengthUnit.None)
							{
								return new LengthValue(
									leftNumericValue.Value *
									rightNumericValue.Value,
									leftNumericValue.Unit);
							}
							break;
						
						case BinaryOperator.Divide:
							
							// Dividing by a unitless number keeps the dividend's unit, so 6 Point
							// / 2 gives 3 Point. Dividing equal units cancels them, so 6 Point / 3
							// Point gives a unitless 2. Double division gives infinity or NaN on a
							// zero divisor rather than throwing.
							if (rightNumericValue.Unit == LengthValue.LengthUnit.None)
							{
								return new LengthValue(
									leftNumericValue.Value / 
									rightNumericValue.Value,
									leftNumericValue.Unit);
							}
							else if (leftNumericValue.Unit == rightNumericValue.Unit)
							{
								return new LengthValue(
									leftNumericValue.Value / 
									rightNumericValue.Value,
									LengthValue.LengthUnit.None);
							}
							break;
						
						case BinaryOperator.Modulo:
							
							// Modulo needs equal units and uses the C# floating remainder, whose
							// sign follows the dividend. For example, 7 Point mod 3 Point gives 1
							// Point, and -7 Point mod 3 Point gives -1 Point.
							if (leftNumericValue.Unit == rightNumericValue.Unit)
							{
								return new LengthValue(
									leftNumericValue.Value % 
									rightNumericValue.Value,
									leftNumericValue.Unit);
							}
							break;
					}				
					
					// When the units do not combine, the node is kept but now holds the resolved
					// operands rather than the original ones.
					return new BinaryExpression(leftNumericValue, rightNumericValue, operation);
				}
			}
			
			// This is reached when an operand did not resolve to a LengthValue. The original
			// operands are kept, and the resolved ones are discarded.
			return this;
		}

		/// <summary>
		/// Each operand is converted with the same parentValue. A missing left operand becomes a
		/// NaN Point placeholder that the NaN test below skips, which lets Add and Subtract act as
		/// unary plus and minus. A missing right operand makes the whole result a unitless NaN.
		/// </summary>
		LengthValue FO.IAttributeValue.ToLength(IContext context, Double parentValue)
		{
			LengthValue left;
			
			if (this.left != null)
			{
				left = this.left.ToLength(context, parentValue);
			}
			else
			{
				left = new LengthValue(double.NaN, LengthValue.LengthUnit.Point);
			}
			
			if (this.right == null)
			{
				return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
			}
			
			LengthValue right = this.right.ToLength(context, parentValue);

			// Only operands that exist are tested for NaN, so the placeholder left survives.
			// Because && binds tighter than ||, each half pairs a presence check with its own
			// value.
			if (this.left != null && Double.IsNaN(left.Value) || 
				this.right != null && Double.IsNaN(right.Value))
			{
				return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
			}
			
			switch (operation)
			{
				case BinaryOperator.Add:
				
					if (this.left == null)
					{
						return right;
					}

					if (left.Unit == right.Unit)
					{
						return new LengthValue(
							left.Value + right.Value, 
							left.Unit);
					}
					
					break;
				
				case BinaryOperator.Subtract:
					
					if (this.left == null)
					{
						return new LengthValue(-right.Value, right.Unit);
					}
					
					// Subtraction accepts equal units or a unitless zero on the left, and the
					// result takes the right operand's unit. So 0 - 4 Point gives -4 Point, and 10
					// Point - 4 Point gives 6 Point.
					if (left.Unit == right.Unit || 
						(left.Unit == LengthValue.LengthUnit.None && left.Value == 0))
					{
						return new LengthValue(
							left.Value - right.Value, 
							right.Unit);
					}
					
					break;
				
				case BinaryOperator.Multiply:
					
					if (left.Unit == LengthValue.LengthUnit.None)
					{
						return new LengthValue(
							left.Value * right.Value, 
							right.Unit);
					}
					else if (right.Unit == LengthValue.LengthUnit.None)
					{
						return new LengthValue(
							left.Value * right.Value, 
							left.Unit);
					}
					
					break;
				
				case BinaryOperator.Divide:
					
					if (right.Unit == LengthValue.LengthUnit.None)
					{
						return new LengthValue(
							left.Value / right.Value, 
							left.Unit);
					}
					else if (left.Unit == right.Unit)
					{
						return new LengthValue(
							left.Value / right.Value, 
							LengthValue.LengthUnit.None);
					}
					
					break;
				
				case BinaryOperator.Modulo:
					
					if (left.Unit == right.Unit)
					{
						return new LengthValue(
							left.Value % right.Value, 
							left.Unit);
					}
					
					break;
			}				
			
			// Any operator whose unit rule was not met ends here as a unitless NaN, e.g. 3 Point +
			// 2 Percent.
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}
		
		/// <summary>
		/// This overload does the same arithmetic as the parentValue overload, but converts each
		/// operand against baseName. GetAbsolute relies on this overload.
		/// </summary>
		LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName baseName)
		{
			// As in the parentValue overload, a missing left operand is filled in as NaN in points
			// so that Add and Subtract treat the expression as unary, and a missing right operand
			// gives NaN.
			LengthValue left = this.left == null ? new LengthValue(double.NaN, LengthValue.LengthUnit.Point) : this.left.ToLength(context, baseName);
			if (this.right == null)
			{
				return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
			}
			LengthValue right = this.right.ToLength(context, baseName);

			if (this.left != null && Double.IsNaN(left.Value) || 
				this.right != null && Double.IsNaN(right.Value))
			{
				return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
			}
			switch (operation)
			{
				case BinaryOperator.Add:
				
					if (this.left == null)
					{
						return right;
					}
					
					if (left.Unit == right.Unit)
					{
						return new LengthValue(
							left.Value + right.Value, 
							left.Unit);
					}
					
					break;

				case BinaryOperator.Subtract:
					
					if (this.left == null)
					{
						return new LengthValue(-right.Value, right.Unit);
					}
					
					if (left.Unit == right.Unit || 
						(left.Unit == LengthValue.LengthUnit.None && left.Value == 0))
					{
						return new LengthValue(
							left.Value - right.Value, 
							right.Unit);
					}
					
					break;
				
				case BinaryOperator.Multiply:
					
					if (left.Unit == LengthValue.LengthUnit.None)
					{
						return new LengthValue(
							left.Value * right.Value, 
							right.Unit);
					}
					else if (right.Unit == LengthValue.LengthUnit.None)
					{
						return new LengthValue(
							left.Value * right.Value, 
							left.Unit);
					}
					
					break;
				
				case BinaryOperator.Divide:
					
					if (right.Unit == LengthValue.LengthUnit.None)
					{
						return new LengthValue(
							left.Value / right.Value, 
							left.Unit);
					}
					else if (left.Unit == right.Unit)
					{
						return new LengthValue(
							left.Value / right.Value, 
							LengthValue.LengthUnit.None);
					}
					
					break;
				
				case BinaryOperator.Modulo:
					
					if (left.Unit == right.Unit)
					{
						return new LengthValue(
							left.Value % right.Value, 
							left.Unit);
					}
					
					break;
			}				
			
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		/// <summary>
		/// This is the third copy of the same arithmetic. It passes both baseName and name to every
		/// operand, so a nested FunctionCall receives the name of the property being computed.
		/// </summary>
		LengthValue FO.IAttributeValue.ToLength(
			IContext context, 
			PropertyName baseName, 
			PropertyName name)
		{
			LengthValue left = this.left == null ? new LengthValue(double.NaN, LengthValue.LengthUnit.Point) : this.left.ToLength(context, baseName, name);
			if (this.right == null)
			{
				return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
			}
			LengthValue right = this.right.ToLength(context, baseName, name);

			if (this.left != null && Double.IsNaN(left.Value) || 
				this.right != null && Double.IsNaN(right.Value))
			{
				return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
			}
			
			switch (operation)
			{
				case BinaryOperator.Add:
				
					if (this.left == null)
					{
						return right;
					}

					if (left.Unit == right.Unit)
					{
						return new LengthValue(
							left.Value + right.Value, 
							left.Unit);
					}
					
					break;
				
				case BinaryOperator.Subtract:
					
					if (this.left == null)
					{
						return new LengthValue(-right.Value, right.Unit);
					}
					
					if (left.Unit == right.Unit || 
						(left.Unit == LengthValue.LengthUnit.None && left.Value == 0))
					{
						return new LengthValue(
							left.Value - right.Value, 
							right.Unit);
					}
					
					break;
				
				case BinaryOperator.Multiply:
					
					if (left.Unit == LengthValue.LengthUnit.None)
					{
						return new LengthValue(
							left.Value * right.Value, 
							right.Unit);
					}
					else if (right.Unit == LengthValue.LengthUnit.None)
					{
						return new LengthValue(
							left.Value * right.Value, 
							left.Unit);
					}
					
					break;
				
				case BinaryOperator.Divide:
					
					if (right.Unit == LengthValue.LengthUnit.None)
					{
						return new LengthValue(
							left.Value / right.Value, 
							left.Unit);
					}
					else if (left.Unit == right.Unit)
					{
						return new LengthValue(
							left.Value / right.Value, 
							LengthValue.LengthUnit.None);
					}
					
					break;
				
				case BinaryOperator.Modulo:
					
					if (left.Unit == right.Unit)
					{
						return new LengthValue(
							left.Value % right.Value, 
							left.Unit);
					}
					
					break;
			}				
			
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		/// <summary>
		/// Converts through the baseName ToLength overload and keeps the number only when the unit
		/// is Point. So 10 Point + 2 Point gives 12, while a percent result, a unitless result or
		/// any NaN gives NaN.
		/// </summary>
		double FO.IAttributeValue.GetAbsolute(IContext context, PropertyName baseName)
		{
			LengthValue left = ((FO.IAttributeValue)this).ToLength(context, baseName);
				
			if (left.Unit == LengthValue.LengthUnit.Point)
			{
				return left.Value;
			}
			
			return double.NaN;
		}

		bool FO.IAttributeValue.HasSameUnit(FO.IAttributeValue other)
		{
			// The node shares a unit with other if either operand does. The right operand is asked
			// first, and a null side is skipped.
			return
				right != null && right.HasSameUnit(other) || 
				left != null && left.HasSameUnit(other);
		}

		#endregion
		
		#region Protected Members

		/// <summary>
		/// Left operand
		/// </summary>
		protected FO.IAttributeValue left;

		/// <summary>
		/// Right operand
		/// </summary>
		protected FO.IAttributeValue right;

		/// <summary>
		/// <see cref="Dalronia.Xml.BinaryExpression.BinaryOperator" /> 
		/// </summary>
		protected BinaryOperator operation;

		#endregion

		#region Public Enumerations

		/// <summary> 
		/// The arithmetic operations.
		/// </summary>
		public enum BinaryOperator
		{
			/// <summary> Addition </summary>
			Add,
			/// <summary> Subtraction </summary>
			Subtract,
			/// <summary> Multiplication </summary>
			Multiply,
			/// <summary> Division </summary>
			Divide,
			/// <summary> Modulus </summary>
			Modulo,
		}

		#endregion
	}
}
