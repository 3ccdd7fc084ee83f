namespace Dalronia.XML.Css
{
	using Dalronia.XML;
	using Dalronia.XML.Css;
	using Node = Dalronia.XML.XmlTreeElement;

	/// <summary>
	/// Gathers declaration values into two lists, normal and important. Important chooses which
	/// list Attributes returns, so set it before adding values.
	/// </summary>
	internal class AttributeCollector : Node
	{
		private bool isImportant;
		private ElementInfo document;

		private ValueCollection normalAttributes = new ValueCollection();
		private ValueCollection importantAttributes = new ValueCollection();

		public AttributeCollector(ElementInfo document)
		{
			this.document = document;
		}

		public override ValueCollection Attributes
		{
			get
			{
				if (!isImportant)
				{
					return normalAttributes;
				}
				return importantAttributes;
			}
		}

		public ElementInfo Document
		{
			get
			{
				return this.document;
			}
		}

		public bool Important
		{
			set 
			{
				this.isImportant = value;
			}

			get
			{
				return this.isImportant;
			}
		}
	}
}
