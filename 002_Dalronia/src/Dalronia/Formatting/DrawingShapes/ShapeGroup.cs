/*
 * Indexes the marker nodes of a drawing by a number read from each node, keeping shape markers and
 * group markers in separate tables; users set its label, node type and fill colour. The
 * constructor reads that number from a fixed child and attribute of every key node. It wraps the
 * node and its paired value, with a back-reference to this group, and stores the result under that
 * number. Lookups and counts then work on those numbers only.
 */
using System.Collections.Generic;
using Dalronia.Rendering;
using Dalronia.Formatting.Fields;
using Dalronia.Xml;
using Dalronia.Publisher.Documents;
using Dalronia.Formatting.DrawingShapes;

namespace Dalronia.Formatting.DrawingShapes
{
    /// <summary>
    /// Holds the shapes and groups of a drawing, keyed by their index.
    /// </summary>
    internal class ShapeGroup
    {
        private ElementNode _docNode;
        private Dictionary<int, ShapeInfo> _beginMarkers;
        private Dictionary<int, GroupInfo> _endMarkers;
        private string _vmlName;
        private string _nodeType;
        private Dalronia.Drawing.Colors.ColorValue _background;

        public Dictionary<string, double> sizes = new Dictionary<string,double>();
        public Dictionary<string, double> offsets = new Dictionary<string,double>();
        public Dictionary<string, ElementNode> nodes = new Dictionary<string, ElementNode>();

        public ShapeGroup(ElementNode docNode, Dictionary<ElementNode, ElementNode> beginMarkers, Dictionary<ElementNode, ElementNode> endMarkers, ShapeRecord shapeRecord)
        {
            _docNode = docNode;
            _beginMarkers = new Dictionary<int, ShapeInfo>();
            _endMarkers = new Dictionary<int, GroupInfo>();

            Dalronia.Xml.Attributes.NumberAttribute intronzeroAtt = null;
            int parNum;

            // Nodes whose attribute is missing, or is not a number attribute, are skipped. If two
            // nodes carry the same number, the one enumerated later replaces the earlier one;
            // group markers below follow the same rule.
            foreach (ElementNode currNode in beginMarkers.Keys)
            {
                intronzeroAtt = currNode.FindChild(436210923).Attributes[3257] as Dalronia.Xml.Attributes.NumberAttribute;
                if (intronzeroAtt != null)
                {
                    // The number is cast to int to form the key, so ShapeCount counts distinct
                    // keys rather than input nodes.
                    parNum = (int)intronzeroAtt.Number;
                    _beginMarkers[parNum] = new ShapeInfo(currNode, beginMarkers[currNode], this, parNum);
                }
            }
            foreach (ElementNode currNode in endMarkers.Keys)
            {
                intronzeroAtt = currNode.FindChild(436210923).Attributes[3257] as Dalronia.Xml.Attributes.NumberAttribute;
                if (intronzeroAtt != null)
                {
                    parNum = (int)intronzeroAtt.Number;
                    _endMarkers[parNum] = new GroupInfo(currNode, endMarkers[currNode], this, parNum);
                }
            }
        }

        /// <summary>
        /// Indexes the dictionary directly, so a number with no shape throws KeyNotFoundException
        /// instead of returning null; GetGroup behaves the same way.
        /// </summary>
        public ShapeInfo GetShape(int parSet)
        {
            return _beginMarkers[parSet];
        }

        public GroupInfo GetGroup(int parSet)
        {
            return _endMarkers[parSet];
        }

        public int ShapeCount
        {
            get { return _beginMarkers.Count; }
        }

        public int GroupCount
        {
            get { return _endMarkers.Count; }
        }

        public string NodeType
        {
            get { return _nodeType; }
            set { _nodeType = value; }
        }

        public string Label
        {
            get
            {
                return _vmlName;
            }
            set
            {
                _vmlName = value;
            }
        }

        public Dalronia.Drawing.Colors.ColorValue FillColor
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
            }
        }
    }
}
