/*
 * Lays out three child layouts and paints them, offset by this element's Position. Format must run
 * before Paint, because it creates the children, sets their positions and this element's Measure,
 * and sets the _ignoreLeft and _ignoreRight flags that Paint reads to skip children. Two children
 * are created with a true flag and one with false, and the element's name decides which children
 * are skipped.
 */
using System;
using Dalronia.Publisher.Documents;
namespace Dalronia.Xml.Layout.Radicals
{
	internal class SplitPanelLayout : LayoutElement
	{
        private LayoutElement _left;
        private LayoutElement _right;
		private LayoutElement _body;
        private bool _ignoreLeft, _ignoreRight;

        public SplitPanelLayout(ILayoutContext element, LayoutElement parent, ILayoutSettings context)
            : base(element, parent, context)
        {
        }

		public override void Paint(Form2 rc, Location clientOffset)
		{
			// Children draw at this element's offset plus its Position, so the positions Format
			// gives them are relative to this element.
			Location offset = clientOffset + Position;

            _left.Paint(rc, offset);
            if (!_ignoreLeft)
				_body.Paint(rc, offset);
            if (!_ignoreRight)
                _right.Paint(rc, offset);
		}

        public override void Format()
        {
            _left = CreateChild(0, true);
            _right = CreateChild(1, true);
			_body = CreateChild(2, false);
            int leftName = Element.Name.LocalName.ID;
			if (leftName == Settings.Names.ScriptElement.LocalName.ID)
				_ignoreLeft = true;
            else if (leftName == Settings.Names.ScriptElement.LocalName.ID)
            {
                _ignoreRight = true;
                _body = _right;
            }
            // The top extent is the larger of the two children's top values. For example, a left
            // top of 5 and a right residual of 8 give offsetTop = 8.
            double offsetTop = _ignoreRight ? _left.Measure[Edge.Top] : Math.Max(_left.Measure[Edge.Top], _right.Measure.ResidualWthStroke(Edge.Top));
            double offsetBottom = _ignoreLeft ? _left.Measure[Edge.Bottom] : Math.Max(_left.Measure[Edge.Bottom], _body.Measure.ResidualWthStroke(Edge.Top));

            // The width is the left child's residual plus the wider of the remaining children. For
            // example, 10 plus the maximum of (20, 15) gives 30.
            double clientWidth = _left.Measure.ResidualWthStroke(Edge.Left)
                + (_ignoreRight ? _body.Measure.ResidualWthStroke(Edge.Left) : _ignoreLeft ? _right.Measure.ResidualWthStroke(Edge.Left) : Math.Max(_right.Measure.ResidualWthStroke(Edge.Left), _body.Measure.ResidualWthStroke(Edge.Left)));
			Measure = new EdgeValues(0, offsetBottom, clientWidth, offsetTop);

            _left.Position[Edge.Top] = 0;
            _left.Position[Edge.Right] = _left.Measure[Edge.Left];

            if (!_ignoreLeft)
            {
                // The body is placed back from clientWidth by its own right measure. For example,
                // 30 − 4 gives Position[Right] = 26.
                _body.Position[Edge.Right] = clientWidth - _body.Measure[Edge.Right];
                _body.Position[Edge.Bottom] = offsetBottom - _body.Measure[Edge.Top];
            }
            if (!_ignoreRight)
            {
                _right.Position[Edge.Right] = clientWidth - _right.Measure[Edge.Right];
                _right.Position[Edge.Top] = offsetTop - _right.Measure[Edge.Bottom];
            }
        }
	}
}
