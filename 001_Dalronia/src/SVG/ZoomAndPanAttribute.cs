using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// The zoomAndPan attribute of the svg element: disable or magnify. An absent value is magnify.
	/// </summary>
	internal class ZoomAndPanAttribute : XmlEnumAttribute
	{
		public const int Disable = 0;
		public const int Magnify = 1;

		public ZoomAndPanAttribute(XmlLoader context): base(context)
		{
		}

		public ZoomAndPanAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null)
			{
				InitDefaults();
				return;
			}

			switch(value)
			{
				case "disable":
					enumValue = Disable;
					return;
				case "magnify":
					enumValue = Magnify;
					return;
			}

			context.AddWarning("Unknown zoomAndPan value", value);
		}

		protected override	void InitDefaults()
		{
			enumValue = Magnify;
		}
	}
}
