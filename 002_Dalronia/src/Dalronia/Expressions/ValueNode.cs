/*
 * A leaf of an expression tree that holds one fixed value: Node returns it unchanged, and Value
 * gives its string form.
 */
using System.Collections.Generic;

namespace Dalronia.Expressions
{
    /// <summary>
    /// Expression node that holds a constant value.
    /// </summary>
    internal class ValueNode : ExpressionNode
    {
        private ExpressionValue _value;
        private EvaluationContext _context;

        public ValueNode(ExpressionValue value, EvaluationContext context)
        {
            _value = value;
            _context = context;
        }

        public IList<ExpressionNode> Children
        {
            // Leaves report null rather than an empty list for their children, so callers check
            // before iterating.
            get { return null; }
        }

        public ExpressionValue Node
        {
            get { return _value; }
        }

        public string Value
        {
            get { return _value.ToString(); }
        }

        public int Count
        {
            get { return 1; }
        }
    }
}
