/*
 * Declares a text tree node covering a Start to End range, with script, direction, level, runs and
 * parent. A node can be inserted, cloned, detached and tested for a position. A visitor is called
 * at node start, end, node, runs and gaps over an EntryTable.
 */
using System.Collections;

namespace Dalronia.Text {
    internal interface ITextNode {
        void Insert(ITextNode node);
        ITextNode Clone();
        bool Contains(int position);
        ITextNode Detach();
        int Start { get; set; }
        int End { get; set; }
        Unicode.Side Script { get; set; }
        IList Runs { get; set; }
        Unicode.SegmentKind Direction { get; set; }
        int Level { get; set; }
        ITextNode Parent { get; set; }
    }

    internal interface ITextVisitor {
        void VisitStart(EntryTable table, ITextNode node);
        void VisitEnd(EntryTable table, ITextNode node);
        void VisitNode(EntryTable table, ITextNode node);
        void VisitRun(EntryTable table, ITextNode node, Unicode.SegmentFactory factory);
        void VisitGap(EntryTable table, ITextNode node, Unicode.SegmentFactory factory);
    }
}
