/*
 * Turns CSS text into a RuleCollection of SelectorEntry items, each carrying the declarations of
 * the rule block that follows its selector. A single CssTextReader, built from the loader's store
 * and shared map, is reloaded by every call and read state by state. Declarations are decoded by
 * handlers looked up in the loader's HandlerMap by attribute tag id. Imported sheets are loaded
 * through the loader and their entries spliced into the result.
 */
using System;
using Dalronia.XML.Css;
using Dalronia.Core;
namespace Dalronia.XML.Css
{
	internal class SelectorParser
	{
		#region constructors & internal fields
		/// <summary>
		/// Shared by all calls, and each call reloads it, so calls on one instance must not
		/// overlap.
		/// </summary>
		CssTextReader reader;
		StyleSheetLoader loader;

		public SelectorParser(StyleSheetLoader loader)
		{
			this.loader = loader;
			reader = new CssTextReader(loader.Store, loader.SharedMap);
		}
		#endregion
		
		#region methods

		public RuleCollection Parse(Core.TextSlice text, ElementInfo context)
		{
			return this.Parse(text, context, StyleSheetLoader.MediaTypes.All);
		}

		/// <summary>
		/// currentPos marks the first entry still waiting for declarations, and childCount marks
		/// the end of the list. Every Selector state read before the next Declarations state adds a
		/// pending entry that this block then fills.
		/// </summary>
		public RuleCollection Parse(Core.TextSlice text, ElementInfo context, StyleSheetLoader.MediaTypes media)
		{
			if (object.ReferenceEquals(text, null))
				return null;

			RuleCollection result=new RuleCollection();
			reader.Load(text);
			int currentPos = 0;
			int childCount=0;
			while(reader.Read())
			{
				switch(reader.State)
				{
					case CssTextReader.ReaderState.Selector:
						result.Add(new SelectorEntry(new CompoundSelector(reader.Selectors, reader.Media, reader.Flags)));
						childCount++;						
						break;
					case CssTextReader.ReaderState.Declarations:
						AttributeCollector tmp = new AttributeCollector(context);
						while(reader.MoveToNextAttribute())
						{
							tmp.Important = reader.IsImportant;
							// Declarations whose tag has no handler are skipped without error.
							XmlTreeParser.AttributeParseHandler d = loader.HandlerMap[reader.CurrentAttributeTag.Id] as XmlTreeParser.AttributeParseHandler;
							if (d!=null)
							{
								d(reader, context, tmp);
							}						
						}
						// A block with no usable declarations removes all its pending entries, so
						// their selectors never reach the result.
						if (tmp.Attributes.Count==0)
						{
							result.RemoveRange(currentPos, childCount-currentPos);
							childCount = currentPos;
						}
						else
						{
							// //////////////////////////////////////////////////////
							// Revoký pro ka¾dý selektor, nejen pro ten poslední	//
							// //////////////////////////////////////////////////////
							for(int i=currentPos;i<childCount;i++)
							{
								// Each pending entry receives the same collected attributes twice,
								// once with the important flag true and once false. With pending
								// entries 0 and 1, both get both calls and currentPos moves to 2.
								tmp.Important = true;
								result[i].AddDeclarations(tmp.Attributes, true);
								tmp.Important = false;
								result[i].AddDeclarations(tmp.Attributes, false);
							}
							currentPos = childCount;
						}
						break;
					case CssTextReader.ReaderState.Import:
					{						
						// Imported entries are appended as complete, and currentPos moves past
						// them. A null result from the loader adds nothing.
						RuleCollection incParse = loader.LoadStyleSheet(reader.Href.ToString(), context, reader.Media);
						if (incParse!=null)
						{
							foreach(SelectorEntry item in incParse.RuleList)
							{
								result.Add(item);
								childCount++;
							}
							currentPos = childCount;
						}
					}
						break;
					// A None state discards everything parsed so far and returns null; a Charset
					// state is passed over.
					case CssTextReader.ReaderState.None:
						return null;						
					default:
						throw new XmlParseException("default statement not allowed");						
					case CssTextReader.ReaderState.Charset:
						break;
				}
			}
			return result;
		}

		internal RuleCollection ParseInline(Core.TextSlice text, ElementInfo context, StyleSheetLoader.MediaTypes media)
		{
			if (object.ReferenceEquals(text, null))
				return null;

			RuleCollection result = new RuleCollection();
			reader.Load(text);
			int currentPos = 0;
			int childCount=0;

			// A '{' after the first character means full rules. Otherwise, including text that
			// starts with '{', the text is read as a bare declaration list.
			if (text.IndexOf('{',0)>0)
			{
				while(reader.Read())
				{
					switch(reader.State)
					{
						case CssTextReader.ReaderState.Selector:
							result.Add(new SelectorEntry(new CompoundSelector(reader.Selectors, reader.Media, reader.Flags)));
							childCount++;						
							break;
						case CssTextReader.ReaderState.Declarations:
							AttributeCollector tmp = new AttributeCollector(context);
							while(reader.MoveToNextAttribute())
							{
								tmp.Important = reader.IsImportant;
								XmlTreeParser.AttributeParseHandler d = loader.HandlerMap[reader.CurrentAttributeTag.Id] as XmlTreeParser.AttributeParseHandler;
								if (d!=null)
								{
									d(reader, context, tmp);
								}						
							}
							if (tmp.Attributes.Count==0)
							{
								result.RemoveRange(currentPos, childCount-currentPos);
								childCount = currentPos;
							}
							else
							{
								// //////////////////////////////////////////////////////
								// Revoký pro ka¾dý selektor, nejen pro ten poslední	//
								// //////////////////////////////////////////////////////
								for(int i=currentPos;i<childCount;i++)
								{
									tmp.Important = true;
									result[i].AddDeclarations(tmp.Attributes, true);
									tmp.Important = false;
									result[i].AddDeclarations(tmp.Attributes, false);
								}
								currentPos = childCount;
							}
							break;
						// Imports, charsets and any other state make the whole inline result null.
						default:
							return null;						
					}
				}
			}
			else
			{
				AttributeCollector tmp = new AttributeCollector(context);
				while(reader.MoveToNextAttribute())
				{
					tmp.Important = reader.IsImportant;
					XmlTreeParser.AttributeParseHandler d = loader.HandlerMap[reader.CurrentAttributeTag.Id] as XmlTreeParser.AttributeParseHandler;
					if (d!=null)
					{
						d(reader, context, tmp);
					}						
				}
				// Fails when nothing was collected or when the reader still has more to read after
				// the declarations.
				if (tmp.Attributes.Count == 0 || reader.Read())
					return null;

				// The single entry takes whatever selector list the reader holds, with all media
				// types and no flags.
				result.Add(new SelectorEntry(new CompoundSelector(reader.Selectors, StyleSheetLoader.MediaTypes.All, SelectorFlags.None)));
				tmp.Important = true;
				result[0].AddDeclarations(tmp.Attributes, tmp.Important);
				tmp.Important = false;
				result[0].AddDeclarations(tmp.Attributes, tmp.Important);
			}			
			return result;

		}
		
		/// <summary>
		/// Stores the current attribute's trimmed value as an IdentifierValue under its tag;
		/// DeclarationHandler exposes this as an AttributeParseHandler.
		/// </summary>
		private static void Parse(XmlReaderBase source, ElementInfo context, IXmlNode node)
		{
			node.Attributes.Add( source.CurrentAttributeTag ,new IdentifierValue(source.AttributeValue.Trim()));
		}
	
		#endregion
		#region events
		public static readonly XmlTreeParser.AttributeParseHandler DeclarationHandler = new XmlTreeParser.AttributeParseHandler(Parse);
		#endregion
	}
}
