/*
 * Loads CSS style sheets from a URI or from text through a SelectorParser, caching parsed
 * RuleCollections per URI. It also keeps the name table, the handler map and the shared property
 * map. The constructor initializes CssProperties with the name table, fills the handler map
 * through Load, and then reads the shared property map from CssProperties.
 */
using System;
using System.Collections;
using System.IO;
using Dalronia.Collections;
using Dalronia.Core;

namespace Dalronia.XML.Css
{
    using PropertyNames = Dalronia.XML.Css.CssProperties;
	internal class StyleSheetLoader : Resource
	{
		#region constructor

		public StyleSheetLoader()
		{
			cache = new Hashtable();
			parser = new SelectorParser(this);

			names = new NameTable();

			handlerMap = new Hashtable();

			PropertyNames.Initialize(names);
			this.Load();
			sharedMap = PropertyNames.Properties;
		}

		#endregion

		#region public methods

		public override Resource.ResourceType Type
		{
			get
			{
				return Resource.ResourceType.None;
			}
		}

		public override Resource CreateChild(Resource.ResourceType type)
		{
			return entries[type] as Resource;
		}

		/// <summary>
		/// Drops the style sheets parsed so far; a later load parses them again.
		/// </summary>
		public override void Dispose()
		{
			cache.Clear();
		}

		#endregion

		public RuleCollection LoadStyleSheet(string uri, ElementInfo element, StyleSheetLoader.MediaTypes media)
		{
			// A cached result is returned as is, ignoring the element and media of this call, so
			// the first load of a URI decides its rules.
			RuleCollection result = cache[uri] as RuleCollection;
			
			if(result == null)
			{
				Source src = Source.Create(uri);

				// Reads the whole stream as UTF-8 before parsing.
				StreamReader sr = new StreamReader(src.OpenStream(new ProgressTracker()), System.Text.Encoding.UTF8);

				result = parser.Parse((TextSlice)sr.ReadToEnd(), element, media); 

				// Only a non-null result is cached, so a URI whose parse returned null is fetched
				// and parsed again next time.
				if(!object.ReferenceEquals(result, null))
				{
					cache.Add(uri, result);
					return result;
				}
				return null;
			}
			return result;
		}

		public RuleCollection ParseStyleSheet(TextSlice text, ElementInfo element)
		{
			// Inline text is never cached and is always parsed for all media.
			return parser.Parse(text, element, StyleSheetLoader.MediaTypes.All);
		}

		#region properties

		public Hashtable SharedMap
		{
			get
			{
				return sharedMap;
			}
		}

		public Hashtable HandlerMap
		{
			get
			{
				return handlerMap;
			}
		}

		public NameTable Store
		{
			get
			{
				return names;
			}
		}

		#endregion

		#region spec methods

		public void Load()
		{
			// Registering an id twice, as 515 is here, replaces the earlier entry through the
			// Hashtable indexer instead of throwing.
			RegisterHandler(677, 0, Dalronia.XML.CssValueParser.UnitValueParser);
			RegisterHandler(291, 0, Dalronia.XML.CssValueParser.UnitValueParser);
			RegisterHandler(338, 0, Dalronia.XML.CssValueParser.UnitValueParser);
			RegisterHandler(621, 0, Dalronia.XML.CssValueParser.UnitValueParser);
			RegisterHandler(515, 0, LengthUnit.Parser);
			RegisterHandler(337, 0, Dalronia.XML.CssValueParser.RawStringParser);
			RegisterHandler(702, 0, Dalronia.XML.CssValueParser.RawStringParser);
			RegisterHandler(247, 0, FontShorthand.FamilyParser);
			RegisterHandler(515, 0, LengthUnit.Parser);
		}

		private void RegisterHandler(int id, int offset, XmlTreeParser.AttributeParseHandler handler)
		{
			// The key is the boxed sum of id and offset, so two different pairs with the same sum
			// share one slot.
			handlerMap[id + offset] = handler;
		}

		#endregion

		#region fields & constants
#pragma warning disable 414
		private Hashtable cache;

		private SelectorParser parser;

		private Hashtable sharedMap;

		private Hashtable handlerMap;

		private NameTable names;
#pragma warning restore 414

		/// <summary>
		/// Each value is a single bit, meant to be combined with |; All is its own bit, not the
		/// union of the others.
		/// </summary>
		[Flags]
		public enum MediaTypes: int
		{
			All = 1,
			Aural = 2,
			Braille = 4,
			Embossed = 8,
			Handheld = 16,
			Print= 32,
			Projection = 64,
			Screen = 128,
			Speech = 256,
			Tty = 512,
			Tv = 1024
		}

		#endregion
	}
}
