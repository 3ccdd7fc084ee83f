/*
 * Holds the pen and fill settings for a document element: width, dash pattern, miter limit, line
 * join and cap, fill and stroke colors, transform, image placement and text state. Most settings
 * pair a value with a flag that records whether it was assigned. Writing the value sets the flag
 * to true, and the flag can also be written directly to clear it. CopyFrom and Clone duplicate a
 * style, copying both the values and their flags.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Images;

namespace Dalronia.Drawing.Document
{
	internal class PenStyle
	{
		protected ImagePlacement image;
		protected TextState text;
		protected double width;
		protected bool widthSet;
		protected double[] dashArray;
		protected bool dashArraySet;
		protected double miterLimit;
		protected bool miterLimitSet;
		protected LineJoin lineJoin;
        protected bool lineJoinSet;
        protected LineCap lineCap;
        protected bool lineCapSet;
        protected IColor fill;
        protected bool fillSet;
        protected IColor stroke;
        protected bool strokeSet;
        protected AffineMatrix transform;
		#region Constructor

		public PenStyle()
		{
			// Text has no setter, so each new style starts with its own TextState, and CopyFrom
			// writes into that instance instead of replacing it.
			text = new TextState();
		}

		public PenStyle(PenStyle source) : this()
		{
			CopyFrom(source);
		}

		#endregion

		#region Public

        public virtual void CopyFrom(PenStyle source)
		{
			Text.CopyFrom(source.Text);
			LineCap = source.LineCap;
			// Each flag is copied right after its value because the property setter just above has
			// forced it to true; without these lines a copy would report every setting as set,
			// even ones the source left unset.
			lineCapSet = source.lineCapSet;
			LineJoin = source.LineJoin;
			lineJoinSet = source.lineJoinSet;
            Width = source.Width;
            widthSet = source.widthSet;
            // The dash array is cloned so that changing one style's pattern leaves the other's
            // alone, while Fill, Stroke and Image are shared by reference.
            DashArray = source.DashArray == null ? null : source.DashArray.Clone() as Double[];
            dashArraySet = source.dashArraySet;
            Fill = source.Fill;
            fillSet = source.fillSet;
            Stroke = source.Stroke;
            strokeSet = source.strokeSet;
            MiterLimit = source.MiterLimit;
            miterLimitSet = source.miterLimitSet;
            // A null transform stays null; otherwise AffineMatrix.Clone gives the copy its own
            // matrix.
            Transform = source.Transform == null ? null : source.Transform.Clone();
			Image = source.Image;
		}

		public TextState Text
		{
			get{return text;}
		}

        public virtual PenStyle Clone()
		{
			// Clone builds a default style and then fills it through CopyFrom, so a subclass
			// overrides Clone to construct its own type.
			PenStyle C = new PenStyle();
			C.CopyFrom(this);
			return C;
		}

		public ImagePlacement Image
		{
			set
			{
				image = value;
			}
			get
			{
			    return image;
			}
		}

		public virtual double Width
		{ 
			get
			{return width;}
			set
			{
				width = value;
				// Assigning any value, zero included, marks the width as set; the mark is cleared
				// only by writing false to WidthSet.
				widthSet = true;
			}
		}
		public virtual bool WidthSet
		{
			get
			{return widthSet;}
			// Writing false clears only the flag and leaves the stored width as it was.
			set
			{widthSet = value;}
		}

        public virtual Double[] DashArray
		{
			get
			{return dashArray;}
			set
			{
				dashArray = value;
				dashArraySet = true;
			}
		}
		public virtual bool DashArraySet
		{
			get
			{return dashArraySet;}
			set
			{dashArraySet = value;}
		}
        public virtual IColor Fill
        {
            get
            { return fill; }
            set
            {
                fill = value;
                fillSet = true;
            }
        }
        public virtual bool FillSet
        {
            get
            { return fillSet; }
            set
            { fillSet = value; }
        }
        public virtual IColor Stroke
        {
            get
            {
                return stroke;
            }
            set
            {
                stroke = value;
                strokeSet = true;
            }
        }
        public virtual bool StrokeSet
        {
            get
            { return strokeSet; }
            set
            { strokeSet = value; }
        }
		public virtual Double MiterLimit
		{
			get
			{return miterLimit;}
			set
			{
				miterLimit = value;
				miterLimitSet = true;
			}
		}
		public virtual bool MiterLimitSet
		{
			get
			{return miterLimitSet;}
			set
			{miterLimitSet = value;}
		}

		public virtual LineJoin LineJoin
		{
			get
			{return lineJoin;}
			set
			{
				lineJoin = value;
				lineJoinSet = true;
			}
		}
		public virtual bool LineJoinSet
		{
			get
			{return lineJoinSet;}
			set
			{lineJoinSet = value;}
		}

		public virtual LineCap LineCap
		{
			get
			{return lineCap;}
			set
			{	
				lineCap = value;
				lineCapSet = true;}
		}
		public virtual bool LineCapSet
		{
			get
			{return lineCapSet;}
			set
			{lineCapSet = value;}
		}

		public virtual AffineMatrix Transform
		{
			// Unlike the other settings, Transform keeps no flag; its setter just stores the
			// value, which may be null.
			get
			{return transform;}
			set
			{transform = value;}
		}
	


		#endregion
	}
}
