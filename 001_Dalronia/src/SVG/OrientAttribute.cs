/*
 * Marker orientation that is either automatic or an angle. Any text containing "auto" sets IsAuto
 * and leaves Angle unparsed; other text becomes an AngleAttribute.
 */
namespace Dalronia.SVG
{
	using System;
	using Dalronia.Xml;

	internal class OrientAttribute : XmlAttribute
	{
		private bool isAuto;
		private AngleAttribute angle;

		public OrientAttribute(SvgElement context) : base(context)
		{
		}

		public OrientAttribute(SvgElement context, string value) : base(context, value)
		{
		}

		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0)
				return;

			// This is a substring match, so "auto-start-reverse" also counts as auto.
			this.isAuto = !(value.IndexOf("auto") == -1);

			if (this.isAuto)
				return;

			this.angle = new AngleAttribute(this.context, value);
		}

		protected override void InitDefaults()
		{
			this.isAuto = false;
			this.angle = new AngleAttribute(this.context);
		}

		public bool IsAuto
		{ get { return this.isAuto; } }

		public AngleAttribute Angle
		{ get { return this.angle; } }
	}
}
