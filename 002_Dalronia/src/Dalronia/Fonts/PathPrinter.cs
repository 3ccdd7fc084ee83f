/*
 * Records path operations as an operation name plus their arguments formatted as text, so the path
 * can be shown in a DataGridView or as child TreeNodes. The constructor hands this builder to
 * path.Process, and the overrides record what they receive. Parallel lists hold the names and
 * argument texts, and dictionaries map segments and point keys to operation indices and operation
 * indices to tree nodes. GetNode and GetPoints read what Print(TreeNodeCollection) builds, so they
 * depend on it having run.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Dalronia.Drawing;

namespace Dalronia.Fonts {
    internal class PathPrinter : PathBuilder {
        public PathPrinter(GlyphData path) {
            this.path = path;
            path.Process(this, false, false);
        }

        /// <summary>
        /// The chained constructor has already run Process before decoder and metrics are set, so
        /// the recording overrides cannot use them.
        /// </summary>
        public PathPrinter(GlyphData path, CharStringDecoder decoder, IGlyphMetrics metrics) : this(path) {
            this.decoder = decoder;
            this.metrics = metrics;
        }

        /// <summary>
        /// Formats a Point as "X Y" and anything else through Append, always adding a trailing
        /// space, so argument text ends in a space.
        /// </summary>
        private static void ToString(StringBuilder builder, object value) {
            if (value is Point) {
                Point point = (Point)value;
                builder.Append(point.X);
                builder.Append(' ');
                builder.Append(point.Y);
            } else {
                builder.Append(value);
            }
            builder.Append(' ');
        }

        /// <summary>
        /// Appends one operation and its argument text at the same index. For everything except
        /// MoveTo, whose segment SetOrigin registers itself, it maps path.n21B6 to this index and
        /// appends it to segments, so segments stays aligned with operations. path.n21B7 is always
        /// mapped to the index.
        /// </summary>
        private void Add(string operation, params object[] arguments) {
            if (operation != MoveToName) {
                this.segmentIndices[this.path.n21B6] = this.operations.Count;
                this.segments.Add(this.path.n21B6);
            }
            this.pointIndices[this.path.n21B7] = this.operations.Count;
            this.operations.Add(operation);
            // The shared buffer is cleared before reuse.
            this.buffer.Length = 0;
            foreach (object argument in arguments) {
                ToString(this.buffer, argument);
            }
            this.argumentTexts.Add(this.buffer.ToString());
        }

        public bool IsComplete {
            get {
                return this.path.n21BC;
            }
        }

        public void Print(DataGridViewRowCollection rows) {
            for (int i = 0; i < this.operations.Count; i++) {
                rows.Add(new object[]{
                    this.operations[i],
                    this.argumentTexts[i]
                });
            }
        }

        /// <summary>
        /// Gets a node-to-range map from the decoder, where X and Y are point keys and a negative Y
        /// means there is no end. Each leaf node gains one blue child per recorded operation from
        /// X's operation index through Y's. Each child is mapped with a one-point range and indexed
        /// for GetNode. A leaf whose X key is unknown, or whose Y is negative, gets no children.
        /// </summary>
        public void Print(TreeNodeCollection nodes) {
            this.nodesByIndex.Clear();
            this.nodePositions = this.decoder.DecodeOperators(nodes);
            Dictionary<TreeNode, Point> addedNodes = new Dictionary<TreeNode, Point>();
            foreach (KeyValuePair<TreeNode, Point> entry in this.nodePositions) {
                if (entry.Key.Nodes.Count == 0) {
                    int first;
                    if (!this.pointIndices.TryGetValue(entry.Value.X, out first)) {
                        first = -1;
                    }
                    int last = -1;
                    if (entry.Value.Y >= 0) {
                        last = this.pointIndices[entry.Value.Y];
                    }
                    if (first != -1) {
                        for (int i = first; i <= last; i++) {
                            TreeNode node = new TreeNode(this.operations[i] + " " + this.argumentTexts[i]);
                            addedNodes[node] = new Point(entry.Value.X + i - first, entry.Value.X + i - first);
                            this.nodesByIndex[i] = node;
                            node.ForeColor = Color.Blue;
                            entry.Key.Nodes.Add(node);
                        }
                    }
                }
            }
            // New nodes go into nodePositions only after the loop, because changing a Dictionary
            // while enumerating it throws.
            foreach (KeyValuePair<TreeNode, Point> added in addedNodes) {
                this.nodePositions.Add(added.Key, added.Value);
            }
        }

        /// <summary>
        /// Returns the operation index recorded for segment, or -1 for an empty or unknown segment.
        /// </summary>
        public int IndexOf(PathSegment segment) {
            if (segment.IsEmpty) {
                return -1;
            }
            int index;
            if (this.segmentIndices.TryGetValue(segment, out index)) {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Returns the tree node Print created for the segment's operation, or null when the
        /// segment is empty, unknown, or has no node yet.
        /// </summary>
        public TreeNode GetNode(PathSegment segment) {
            if (segment.IsEmpty) {
                return null;
            }
            int index;
            if (this.segmentIndices.TryGetValue(segment, out index) && this.nodesByIndex.ContainsKey(index)) {
                return this.nodesByIndex[index];
            }
            return null;
        }

        public PathSegment GetPoint(int index) {
            return this.segments[index];
        }

        /// <summary>
        /// Collects the segment for each point key in the node's range from nodePositions, which
        /// Print(TreeNodeCollection) must have filled. An empty range gives null rather than an
        /// empty selection.
        /// </summary>
        public SegmentSelection GetPoints(TreeNode node) {
            SegmentSelection selection = new SegmentSelection();
            Point point = this.nodePositions[node];
            int index = point.X;
            while (index <= this.nodePositions[node].Y) {
                selection.Add(this.segments[this.pointIndices[index]]);
                index++;
            }
            if (selection.Count == 0) {
                return null;
            }
            return selection;
        }

        /// <summary>
        /// Registers the origin segment here because Add skips segments for MoveTo. Coordinates are
        /// truncated, so (3.7, 2.2) becomes (3, 2).
        /// </summary>
        public override void SetOrigin(double x, double y) {
            PathSegment key = new PathSegment(new Point((int)x, (int)y));
            this.segmentIndices[key] = this.operations.Count;
            this.segments.Add(key);
            this.Add(MoveToName, new object[]{
                x,
                y
            });
            this.originX = (this.lastX = x);
            this.originY = (this.lastY = y);
        }

        /// <summary>
        /// Recorded as a Line entry, with path.n2190 ahead of the target point.
        /// </summary>
        public override void MoveTo(double x, double y) {
            this.Add(LineName, new object[]{
                this.path.n2190,
                x,
                y
            });
            this.lastX = x;
            this.lastY = y;
        }

        public override void AddArc(double x, double y, double radius, double startAngle, double endAngle, bool anticlockwise) {
            this.Add(ArcName, new object[]{
                x,
                y,
                radius,
                startAngle,
                endAngle
            });
            // The end point lies on the circle at endAngle, in radians as Math.Cos expects: center
            // (0, 0), radius 2 and angle 0 end at (2, 0).
            this.lastX = x + radius * Math.Cos(endAngle);
            this.lastY = y + radius * Math.Sin(endAngle);
        }

        /// <summary>
        /// Recorded as a Cubic Curve entry; the last point becomes the current point.
        /// </summary>
        public override void SetLastPoint(double x1, double y1, double x2, double y2, double x3, double y3) {
            this.Add(CubicCurveName, new object[]{
                this.path.n2190,
                x1,
                y1,
                x2,
                y2,
                x3,
                y3
            });
            this.lastX = x3;
            this.lastY = y3;
        }

        public override void QuadraticCurveTo(double x1, double y1, double x2, double y2) {
            this.Add(QuadraticCurveName, new object[]{
                this.path.n2190,
                x1,
                y1,
                x2,
                y2
            });
            this.lastX = x2;
            this.lastY = y2;
        }

        /// <summary>
        /// Recorded as Close Path with an empty argument, so its text is a single space.
        /// </summary>
        public override void ResetToOrigin() {
            this.Add(ClosePathName, new object[]{
                string.Empty
            });
        }

        private const string MoveToName = "MoveTo";

        private const string LineName = "Line";

        private const string ArcName = "Arc";

        private const string QuadraticCurveName = "Quadratic Curve";

        private const string CubicCurveName = "Cubic Curve";

        private const string ClosePathName = "Close Path";

        private readonly List<string> operations = new List<string>();

        private readonly List<string> argumentTexts = new List<string>();

        /// <summary>
        /// Maps a segment to its operation index; SetOrigin adds the origin entries and Add adds
        /// all others.
        /// </summary>
        private readonly Dictionary<PathSegment, int> segmentIndices = new Dictionary<PathSegment, int>();

        /// <summary>
        /// Maps a point key from path.n21B7 to the index of the operation recorded with it.
        /// </summary>
        private readonly Dictionary<int, int> pointIndices = new Dictionary<int, int>();

        private readonly List<PathSegment> segments = new List<PathSegment>();

        /// <summary>
        /// Maps an operation index to the child node Print created for it; it is cleared on each
        /// Print.
        /// </summary>
        private readonly Dictionary<int, TreeNode> nodesByIndex = new Dictionary<int, TreeNode>();

        private readonly CharStringDecoder decoder;

        private IGlyphMetrics metrics;

        private readonly GlyphData path;

        private Dictionary<TreeNode, Point> nodePositions;

        private readonly StringBuilder buffer = new StringBuilder();
    }
}
