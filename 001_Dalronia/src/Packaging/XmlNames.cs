/*
 * Collects the names of elements, attributes and TargetMode values used in package relationship
 * and content-types XML as string constants; the private constructor blocks instances.
 */
using System;

namespace Dalronia.Packaging.Flat
{
	internal sealed class XmlNames
	{
		/// <summary>
		/// RelationshipsPart.Init compares against literal strings equal to these, so changing a
		/// value here doesn't change that parsing.
		/// </summary>
		public const string RelationshipsElement = "Relationships";

		public const string RelationshipElement = "Relationship";

		public const string TypesElement = "Types";

		public const string DefaultElement = "Default";

		public const string OverrideElement = "Override";

		public const string ExtensionElement = "Extension";

		public const string ContentTypeAttribute = "ContentType";

		public const string PartNameAttribute = "PartName";

		public const string IdAttribute = "Id";

		public const string TypeAttribute = "Type";

		public const string TargetAttribute = "Target";

		public const string TargetModeAttribute = "TargetMode";

		public const string InternalValue = "Internal";

		public const string ExternalValue = "External";

		private XmlNames()
		{
		}
	}
}
