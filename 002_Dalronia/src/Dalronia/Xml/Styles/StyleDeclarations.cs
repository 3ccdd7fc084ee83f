using System;
using System.Collections.Generic;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Styles
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using SelectorOrigin = Dalronia.Xml.Styles.BorderFlags;
	/// <summary>
	/// Contains CSS property attribute values for an element.
	/// </summary>
	public class StyleDeclarations
	{
		/// <summary>
		/// Normal and :before/:after/:marker dictionaries are kept apart from their !important
		/// counterparts until MergeOverrides folds the important ones in.
		/// </summary>
		private Int32	styleFlags;									// The style flags for an element.
		private Dictionary<AttributeFactory, AttributeValue>	normalRules;		// Collection used for normal attributes.
		private Dictionary<AttributeFactory, AttributeValue>	importantRules;		// Collection used for important attributes.
		private Dictionary<AttributeFactory, AttributeValue>	beforeRules;		// Collection used for normal attributes applicable for :before element.
		private Dictionary<AttributeFactory, AttributeValue>	afterRules;		// Collection used for normal attributes applicable for :after element.
		private Dictionary<AttributeFactory, AttributeValue>	markerRules;		// Collection used for normal attributes applicable for :marker element.
		private Dictionary<AttributeFactory, AttributeValue>	importantBeforeRules;		// Collection used for important attributes applicable for :before element.
		private Dictionary<AttributeFactory, AttributeValue>	importantAfterRules;		// Collection used for important attributes applicable for :after element.
		private Dictionary<AttributeFactory, AttributeValue>	importantMarkerRules;		// Collection used for important attributes applicable for :marker element.
		private	Boolean								isEmpty = true;		// If this container is empty

		/// <summary>
		/// Constructs a new <see cref="StyleDeclarations"/>.
		/// </summary>
		public StyleDeclarations()
		{
			// Only the normal dictionary is created eagerly; the others stay null until a rule for
			// them is added, and every reader checks for null first.
			this.normalRules	= new Dictionary<AttributeFactory, AttributeValue>();
			this.styleFlags			= 0;
		}

		/// <summary>
		/// Constructs a new <see cref="StyleDeclarations"/> that will be a copy of the
		/// specified container.
		/// </summary>
		/// <param name="container">Container to copy.</param>
		protected StyleDeclarations(StyleDeclarations container)
		{
			// Copies each dictionary that exists, so changes to the clone leave the cached
			// original untouched.
			this.isEmpty		= container.isEmpty;
			if (!ReferenceEquals(container.normalRules, null))
				this.normalRules	= new Dictionary<AttributeFactory, AttributeValue>(container.normalRules);
			if (!ReferenceEquals(container.afterRules, null))
				this.afterRules	= new Dictionary<AttributeFactory, AttributeValue>(container.afterRules);
			if (!ReferenceEquals(container.beforeRules, null))
				this.beforeRules	= new Dictionary<AttributeFactory, AttributeValue>(container.beforeRules);
			if (!ReferenceEquals(container.markerRules, null))
				this.markerRules	= new Dictionary<AttributeFactory, AttributeValue>(container.markerRules);
			if (!ReferenceEquals(container.importantRules, null))
				this.importantRules	= new Dictionary<AttributeFactory, AttributeValue>(container.importantRules);
			if (!ReferenceEquals(container.importantAfterRules, null))
				this.importantAfterRules	= new Dictionary<AttributeFactory, AttributeValue>(container.importantAfterRules);
			if (!ReferenceEquals(container.importantBeforeRules, null))
				this.importantBeforeRules	= new Dictionary<AttributeFactory, AttributeValue>(container.importantBeforeRules);
			if (!ReferenceEquals(container.importantMarkerRules, null))
				this.importantMarkerRules	= new Dictionary<AttributeFactory, AttributeValue>(container.importantMarkerRules);
			this.styleFlags			= container.styleFlags;
		}

		/// <summary>
		/// Inserts a new attribute to a collection specified in the origin
		/// parameter.
		/// </summary>
		/// <param name="key">The name of an attribute.</param>
		/// <param name="value">The value of an attribute.</param>
		/// <param name="origin">The origin of the declaring selector.</param>
		internal void AddRule(AttributeFactory key, AttributeValue value, SelectorOrigin origin)
		{
			this.isEmpty	= false;
			// A rule with the None bit goes only to the normal rules and returns; otherwise it may
			// land in several pseudo-element dictionaries at once.
			if ((origin & SelectorOrigin.None) != 0)
			{
				this.normalRules[key]	= value;
				return;
			}
			if ((origin & SelectorOrigin.After) != 0)
			{
				if (ReferenceEquals(this.afterRules, null))
					this.afterRules	= new Dictionary<AttributeFactory, AttributeValue>();
				this.afterRules[key]	= value;
			}
			if ((origin & SelectorOrigin.Before) != 0)
			{
				if (ReferenceEquals(this.beforeRules, null))
					this.beforeRules	= new Dictionary<AttributeFactory, AttributeValue>();
				this.beforeRules[key]	= value;
			}
			if ((origin & SelectorOrigin.Marker) != 0)
			{
				if (ReferenceEquals(this.markerRules, null))
					this.markerRules	= new Dictionary<AttributeFactory, AttributeValue>();
				this.markerRules[key]	= value;
			}
		}
		/// <summary>
		/// Records an !important declaration. A later call with the same key overwrites an earlier
		/// one, so callers must add in ascending precedence.
		/// </summary>
		internal void AddOverride(AttributeFactory key, AttributeValue value, SelectorOrigin origin)
		{
			this.isEmpty	= false;
			if ((origin & SelectorOrigin.None) != 0)
			{
				if (ReferenceEquals(this.importantRules, null))
					this.importantRules	= new Dictionary<AttributeFactory, AttributeValue>();
				this.importantRules[key]	= value;
			}
			else
			{
				if ((origin & SelectorOrigin.After)  != 0)
				{
					if (ReferenceEquals(this.importantAfterRules, null))
						this.importantAfterRules	= new Dictionary<AttributeFactory, AttributeValue>();
					this.importantAfterRules[key]	= value;
				}
				if ((origin & SelectorOrigin.Before)  != 0)
				{
					if (ReferenceEquals(this.importantBeforeRules, null))
						this.importantBeforeRules	= new Dictionary<AttributeFactory, AttributeValue>();
					this.importantBeforeRules[key]	= value;
				}
				if ((origin & SelectorOrigin.Marker) != 0)
				{
					if (ReferenceEquals(this.importantMarkerRules, null))
						this.importantMarkerRules	= new Dictionary<AttributeFactory, AttributeValue>();
					this.importantMarkerRules[key]	= value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the style flags for an element.
		/// </summary>
		/// <returns>Style flags of an element.</returns>
		internal Int32 StyleFlags
		{
			get	{ return this.styleFlags; }
			set	{ this.styleFlags = value;}
		}

		/// <summary>
		/// Inserts important attributes to normal attributes.
		/// </summary>
		internal void MergeOverrides()
		{
			if (!ReferenceEquals(this.importantRules, null))
				foreach (var attribute in importantRules)
					this.normalRules[attribute.Key]	= attribute.Value;
			if (!ReferenceEquals(this.importantAfterRules, null))
				foreach (var attribute in importantAfterRules)
					this.afterRules[attribute.Key]	= attribute.Value;
			if (!ReferenceEquals(this.importantBeforeRules, null))
				foreach (var attribute in importantBeforeRules)
					this.beforeRules[attribute.Key]	= attribute.Value;
			if (!ReferenceEquals(this.importantMarkerRules, null))
				foreach (var attribute in importantMarkerRules)
					this.markerRules[attribute.Key]	= attribute.Value;
		}

		/// <summary>
		/// Gets the collection of normal attributes.
		/// </summary>
		/// <returns>Collection of the normal attributes.</returns>
		internal Dictionary<AttributeFactory, AttributeValue> Rules
		{
			get	{ return this.normalRules; }
		}

		public void ApplyTo(IXmlNode element)
		{
		}

		/// <summary>
		/// Checks if there are marker attributes in the container.
		/// </summary>
		public bool HasFallbackRules(PropertyRegistry registry)
		{
			return !ReferenceEquals(this.markerRules, null);
		}

		/// <summary>
		/// Checks if there aren't any attributes in container.
		/// </summary>
		/// <returns> true is container is empty, false otherwise.</returns>
		public Boolean IsEmpty => this.isEmpty;

		/// <summary>
		/// Clones this <see cref="StyleDeclarations"/> by calling constructor.
		/// </summary>
		/// <returns><see cref="StyleDeclarations"/> identical to the current container.</returns>
		public StyleDeclarations Clone()
		{
			return new StyleDeclarations(this);
		}
	}
}
