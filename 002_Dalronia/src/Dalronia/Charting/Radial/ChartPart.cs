using System.Collections.Generic;
using Dalronia.Diagrams.Shapes;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;

namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;

    /// <summary>
    /// One axis of a chart area (catAx, valAx, dateAx, serAx): its id, the side it sits on, whether
    /// it is deleted, the colour of its line, and the series of the charts that name it.
    /// </summary>
    internal class ChartPart
    {
        protected ChartArea Owner;
        protected StyledElement mutAxisNode;
        protected string startAxisPosition;
        protected bool isDeleted;
        protected ColorValue mutAxisColor;
        protected ElementRenderer mutCurrentAxis;
        protected List<Series> mutPoints = new List<Series>();
        private string id;

        public ChartPart( StyledElement node, ChartArea owner )
        {
            this.Owner = owner;
            this.mutAxisNode = node;
            foreach ( IXmlNode child in node.Children )
            {
                // axId is 355, as ElementRenderer reads it; axPos and delete are found by name.
                if ( child.Name.LocalName.Code == 355 )
                    this.id = PresentationHelpers.ReadAttributeText( child, 5856 );
                else if ( child.Name.LocalName.Name == "axPos" )
                    this.startAxisPosition = PresentationHelpers.ReadAttributeText( child, 5856 );
                else if ( child.Name.LocalName.Name == "delete" )
                    this.isDeleted = PresentationHelpers.ReadToggle( child as StyledElement );
            }
            // spPr/ln/solidFill: the colour of the axis line.
            StyledElement lineNode = node.SelectSingleNode( new int[] { 318772163, 620760123, 620761939 } );
            if ( lineNode != null )
                this.mutAxisColor = owner.Host.ExtractColor( lineNode );
        }

        public string Id
        { get { return id; } }

        public string Position
        { get { return startAxisPosition; } }

        public bool IsDeleted
        { get { return isDeleted; } }

        /// <summary>
        /// True while no chart with series names this axis.
        /// </summary>
        protected bool NoData
        { get { return mutPoints.Count == 0; } }

        /// <summary>
        /// A chart of the area names this axis: its series join the ones the axis scales.
        /// </summary>
        public virtual void OnDataChanged( ElementRenderer axis )
        {
            this.mutCurrentAxis = axis;
            this.mutPoints.AddRange( axis.Data );
        }

        public virtual void PaintGrid( GraphicsContext canvas )
        {
        }

        public virtual void PaintLabels( GraphicsContext canvas )
        {
        }
    }
}
