/*
 * Keeps one evaluator per field name and answers lookups for them. The constructor seeds a fixed
 * set of entries. Afterwards the Date setter and Add can replace single entries, and TryEvaluate
 * passes a format and an item list to the stored evaluator.
 */
using System;
using System.Collections.Generic;

using Dalronia.Office.Formatting.Fields.FieldKinds;

namespace Dalronia.Core.Formatting.Fields
{
	internal class FieldTable
	{
		/// <summary>
		/// Keys use the default case-sensitive comparer, so lookups must use the exact upper-case
		/// names seeded in Initialize.
		/// </summary>
		protected Dictionary<string, FieldBase> fieldsByName;

		private DateTime date;
		public DateTime Date
		{
			get
			{
				return date;
			}
			set
			{
				date = value;
                // Replacing the entry is what lets later DATE evaluations see the new value,
                // because the entry built at construction holds the old date.
                fieldsByName["DATE"] = new DateField("DATE", date);
			}
		}

		private TocFieldParser tocParser;

		public FieldTable(DateTime date, TocFieldParser parser)
		{
			fieldsByName = new Dictionary<string, FieldBase>();
			this.date = date;
			tocParser = parser;
			Initialize();
		}

		/// <summary>
		/// Uses Add, so it must run once on an empty dictionary, since a second call throws on the
		/// first duplicate key. tocParser must already be set, because the PAGEREF entry reads its
		/// Bookmarks here.
		/// </summary>
		private void Initialize()
		{
            fieldsByName.Add("AUTHOR", new FieldBase("AUTHOR", string.Empty));
            fieldsByName.Add("PAGE", new PageField("PAGE", "DYNAMICPAGE"));
            fieldsByName.Add("NUMPAGES", new NumPagesField("NUMPAGES", "DYNAMICPAGENUM"));
            fieldsByName.Add("DATE", new DateField("DATE", date));
            fieldsByName.Add("PAGEREF", new PageRefField("PAGEREF", null, tocParser.Bookmarks));
            fieldsByName.Add("DYNAMICPAGE", new FieldBase("DYNAMICPAGE", "?PAGE?"));
            fieldsByName.Add("DYNAMICPAGENUM", new FieldBase("DYNAMICPAGENUM", "?PAGE?"));
		}

		/// <summary>
		/// Only AUTHOR is replaced. Any other name is ignored, yet true is still returned.
		/// </summary>
		public bool Add(string Name, string Value)
		{
            switch (Name)
            {
                case "AUTHOR":
                    fieldsByName[Name] = new FieldBase(Name, Value);
                    break;
            }
			return true;
		}

		public bool TryEvaluate(string Name, string format, PackageItem[] items, ref string result)
		{
            // For an unknown name, result keeps the caller's value and false is returned.
            if (!fieldsByName.ContainsKey(Name))
            {
                return false;
            }
            
			result = fieldsByName[Name].Evaluate(format, items);
			return true;
		}
	}
}
