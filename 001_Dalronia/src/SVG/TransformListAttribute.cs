/*
 * Splits a transform list at spaces into TransformTypeAttribute items and requires at least one
 * item. Null sets the list to null, while any other text that yields no item throws
 * XmlNodeException.
 */
using System;
using System.Collections;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class TransformListAttribute : XmlAttribute
	{
		private ArrayList transformTypes;
		
		public TransformListAttribute(XmlLoader context): base(context)
		{
		}

		public TransformListAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null)
			{
				InitDefaults();
				return;
			}
			transformTypes = new ArrayList();

			value = value.Trim();
			while(value.Length > 0)
			{
				value = value.Trim();
				string nn;
				// Example "translate(10,20)  scale(2)": n is 16, the substring takes 16 characters
				// and n++ removes the space as well; the next Trim drops the extra space, leaving
				// "scale(2)".
				int n = value.IndexOf(" ");
				if(n == -1)
				{
					nn = value;
					value = "";
				}
				else
				{
					nn = value.Substring(0, n++);
					value = value.Remove(0, n);
				}

				transformTypes.Add(new TransformTypeAttribute(context, nn));
			}
			// Empty or all-space text goes through the loop without adding any item and reaches
			// this throw.
			if(!HasTransformTypes())
			{
				throw new XmlNodeException("There are no any transformType in tramsform");
			}
		}

		/// <summary>
		/// Returns false for a null or empty list, such as the one left by null input.
		/// </summary>
		public	bool HasTransformTypes()
		{
			return (transformTypes == null || 0 == GetTransformTypeCount())?false:true;
		}

		public IEnumerator GetTransformTypeEnumerator()
		{
			return transformTypes.GetEnumerator();
		}

		public int GetTransformTypeCount()
		{
			return transformTypes.Count;
		}

		public	TransformTypeAttribute GetTransformType(int position)
		{
			return (TransformTypeAttribute)transformTypes[position];
		}

		protected override	void InitDefaults()
		{
			transformTypes = null;
		}

		public override string ToString()
		{
			string s = "";
			
			s += "\n      transformType: ";

			for(int i = 0; i < GetTransformTypeCount(); i++)
			{
				s = s + "\n      " + GetTransformType(i).ToString();
			}

			return s;
		}// ToString		
	} // end TransformListAttribute
}
