/*
 * Represents a function call in an expression tree. The child nodes, function name and evaluation
 * context are kept as given and handed to FormulaEvaluator each time the value is read.
 */
using System.Collections.Generic;

namespace Dalronia.Expressions
{
    /// <summary>
    /// Expression node that evaluates a function over its child nodes.
    /// </summary>
    internal class FormulaNode : ExpressionNode
    {
        private List<ExpressionNode> _children;
        private string _functionName;
        private EvaluationContext _context;

        public FormulaNode(List<ExpressionNode> children, string functionName, EvaluationContext context)
        {
            _children = children;
            _functionName = functionName;
            _context = context;
        }

        public IList<ExpressionNode> Children
        {
            get { return _children; }
        }

        public ExpressionValue Node
        {
            get
            {
                // Evaluation runs again on every read, including reads through Value. An
                // ExpressionException becomes an Error value carrying its code instead of
                // propagating to the caller.
                try
                {
                    return FormulaEvaluator.Evaluate(_children, _functionName, _context);
                }
                catch (ExpressionException ex)
                {
                    return new ExpressionValue(ValueKind.Error, ex.ErrorCode);
                }
            }
        }

        public string Value
        {
            get { return Node.ToString(); }
        }

        public int Count
        {
            // Always 1, however many children the node has.
            get { return 1; }
        }
    }
}
