/*
 * Declares the formula syntax vocabulary: the kinds of values, tokens and operators, and INode, a
 * tree node that exposes its children, their count, its token and its text value.
 */
using System;

using Dalronia.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

using Dalronia.Charting.Formulas.Syntax;

namespace Dalronia.Charting.Formulas.Syntax
{
	internal enum ValueType
	{
		Number = 0,
		Text = 1,
		Boolean = 2,
		Error = 3,
		Array = 4,
		Reference = 5
	}

	internal enum TokenKind
	{
		Operand = 0,
		Operator = 1,
		Function = 2,
		Separator = 3,
		Parenthesis = 4
	}

	internal interface INode
	{
		System.Collections.Generic.IList<INode> Children { get; }

		int Count { get; }

		FormulaToken Token { get; }

		string Value { get; }
	}

	internal enum OperatorKind
	{
		Equal = 0,
		NotEqual = 1,
		Less = 2,
		Greater = 3,
		Concat = 4,
		Range = 5,
	}

	/// <summary>
	/// No values are given, so members count from 0 in declaration order: Subtract is 0 and
	/// GreaterOrEqual is 11. Reordering them changes any stored number.
	/// </summary>
	internal enum BinaryOperator
	{
		Subtract,
		Add,
		Multiply,
		Pow,
		Divide,
		Concat,
		Equal,
		Greater,
		NotEqual,
		Less,
		LessOrEqual,
		GreaterOrEqual
	}
}
