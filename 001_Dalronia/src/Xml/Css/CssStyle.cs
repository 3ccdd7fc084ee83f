/*
 * Stores one element's property values in four tables keyed by QualifiedName, filled by SetValue
 * according to selector flag bits. Only the default table exists from the start; the others are
 * created on the first value routed to them, so their getters and properties can be null until
 * then.
 */
namespace Dalronia.XML.Css
{
	using System;
	using System.Collections;

	internal class CssStyle
	{

		private Hashtable defaultValues;
		private Hashtable userValues;
		private Hashtable authorValues;
		private Hashtable inlineValues;

		/// <summary>
		/// Becomes false on the first SetValue call, whatever the flags.
		/// </summary>
		private bool isEmpty = true;

		public CssStyle()
		{
			this.defaultValues = new Hashtable();
		}

		/// <summary>
		/// Each flag bit is tested separately, so one call can store the value in several tables; a
		/// repeated name overwrites the earlier value in the same table.
		/// </summary>
		internal void SetValue(QualifiedName name, IXmlValue value, SelectorFlags flags)
		{
			isEmpty = false;

			if ((flags & SelectorFlags.None) != 0)
			{
				defaultValues[name] = value;
				return;
			}

			if ((flags & SelectorFlags.Universal) != 0)
			{
				if(object.ReferenceEquals(authorValues, null))
				{
					authorValues = new Hashtable();
				}

				authorValues[name] = value;
			}

			if ((flags & SelectorFlags.Pseudo) != 0)
			{
				if(object.ReferenceEquals(userValues, null))
				{
					userValues = new Hashtable();
				}

				userValues[name] = value;
			}

			if ((flags & SelectorFlags.Attribute) != 0)
			{
				if(object.ReferenceEquals(inlineValues, null))
				{
					inlineValues = new Hashtable();
				}

				inlineValues[name] = value;
			}
		}

		public IXmlValue GetValue(QualifiedName name)
		{
			return this.defaultValues[name] as IXmlValue;
		}

		/// <summary>
		/// userValues is null until a Pseudo-flagged value arrives, so check UserValues before
		/// calling this; the author and inline getters have the same precondition for their own
		/// flags.
		/// </summary>
		public IXmlValue GetUserValue(QualifiedName name)
		{
			return this.userValues[name] as IXmlValue;
		}

		public IXmlValue GetAuthorValue(QualifiedName name)
		{
			return this.authorValues[name] as IXmlValue;
		}

		public IXmlValue GetInlineValue(QualifiedName name)
		{
			return this.inlineValues[name] as IXmlValue;
		}

		public Hashtable UserValues
		{
			get{ return this.userValues;}
		}

		public Hashtable AuthorValues
		{
			get{ return this.authorValues;}
		}

		public Hashtable InlineValues
		{
			get { return this.inlineValues; }
		}

		public Hashtable DefaultValues
		{
			get{ return this.defaultValues;}
		}

		public bool IsEmpty
		{
			get{ return this.isEmpty;}
		}

		/// <summary>
		/// Hashtable.Clone is shallow, so the copy shares value objects with this style. isEmpty is
		/// not copied, which leaves the copy's IsEmpty true.
		/// </summary>
		public CssStyle Clone()
		{
			CssStyle obj = new CssStyle();
			if (!object.ReferenceEquals(authorValues, null))
			{
				obj.authorValues = authorValues.Clone() as Hashtable;
			}

			if (!object.ReferenceEquals(userValues, null))
			{
				obj.userValues = userValues.Clone() as Hashtable;
			}

			if (!object.ReferenceEquals(defaultValues, null))
			{
				obj.defaultValues = defaultValues.Clone() as Hashtable;
			}
			if (!object.ReferenceEquals(this.inlineValues, null))
			{
				obj.inlineValues = inlineValues.Clone() as Hashtable;
			}
			return obj;
		}
	}
}
