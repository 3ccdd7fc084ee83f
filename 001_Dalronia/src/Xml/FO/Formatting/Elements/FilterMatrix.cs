/*
 * Builds a table of which child elements each formatting-object element may hold, read from an
 * embedded resource whose name ends in filters.xml. The static constructor sizes a square Filter
 * array by the schema's element count, indexed by element Id, and fills it in one forward pass
 * over the resource. Get then looks up a parent and child pair. Cells the resource never names
 * keep default(Filter), which FoElement.Load treats as a child to drop.
 */
using ElementName = Dalronia.Xml.PropertyName;
using System;
using System.Collections;
using System.Reflection;
using System.IO;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Flow.Iterators;
using System.Xml;
using Dalronia.Unicode;

namespace Dalronia.Xml.FO.Formatting.Elements
{
	internal class FilterMatrix
	{
		static FilterMatrix()
		{
            elementCount = XslFoSchema.ElementTable.Count;

			filters = new Filter[elementCount, elementCount];
			
			try
			{
				Assembly masm = Assembly.GetExecutingAssembly();
				if(masm != null) {
					string[] res = masm.GetManifestResourceNames();
					XmlTextReader rdr = null;
					foreach(string r in res)
						if(r.EndsWith("filters.xml"))
						{
							rdr = new XmlTextReader(new StreamReader(masm.GetManifestResourceStream(r)));
							// With no resolver, the reader does not fetch external DTDs or
							// entities.
							rdr.XmlResolver = null;
							break;
						}
				
					Hashtable defs = new Hashtable();
					while(rdr.NodeType != XmlNodeType.Element || rdr.Name != "filters")
						rdr.Read();
					
					while(rdr != null && rdr.Read())
					{
						switch(rdr.NodeType)
						{
							case XmlNodeType.Element:
								// A def element names a reusable set of child rules. It is only
								// stored in defs here and is applied when a later parent element
								// refers to it by name, so a def must appear before any element
								// that uses it.
								if(rdr.Name == "def")
								{
									Hashtable defin = new Hashtable();
									string defname = rdr.GetAttribute("name");
									while(rdr.Read())
									{
										if(rdr.NodeType == XmlNodeType.Element)
										{
											// A child with no count attribute, or with a count
											// other than the four listed values, adds no entry.
											string count = rdr.GetAttribute("count");
											if(count != null)
												switch(count)
												{
													case "0..1": 
														defin[XslFoSchema.ElementTable[rdr.Name]] = Filter.Inline;
														break;

													case "0+":
														defin[XslFoSchema.ElementTable[rdr.Name]] = Filter.Block;
														break;

													case "1+":
														defin[XslFoSchema.ElementTable[rdr.Name]] = Filter.All;
														break;

													case "1":
														defin[XslFoSchema.ElementTable[rdr.Name]] = Filter.Text;
														break;
												}

											// Skips the child's content up to its end tag so the
											// next read reaches the following sibling.
											if(!rdr.IsEmptyElement)
												while(rdr.NodeType != XmlNodeType.EndElement)
													rdr.Read();
										}
										else if(rdr.NodeType == XmlNodeType.EndElement)
											break;
									}
									defs[defname] = defin;
								}
								else
								{
									// Any other element is a parent. Each of its children is
									// either the name of an earlier def, whose entries are copied
									// into the parent's row, or a direct rule.
									ElementName elem = XslFoSchema.ElementTable[rdr.Name];
									while(rdr.Read() && rdr.NodeType != XmlNodeType.EndElement)
									{
										if(rdr.NodeType == XmlNodeType.Element)
										{
											if(defs.ContainsKey(rdr.Name))
											{
												Hashtable defin = defs[rdr.Name] as Hashtable;
												foreach(ElementName en in defin.Keys)
													filters[elem.Id,en.Id] = (Filter)defin[en];
											}
											else
											{
												// For example, a child <Q count="1+"/> inside parent
												// P sets filters[P.Id, Q.Id] to Filter.All.
												string count = rdr.GetAttribute("count");
												if(count != null)
													switch(count)
													{
														case "0..1": 
															filters[elem.Id,XslFoSchema.ElementTable[rdr.Name].Id] = Filter.Inline;
															break;

														case "0+":
															filters[elem.Id,XslFoSchema.ElementTable[rdr.Name].Id] = Filter.Block;
															break;

														case "1+":
															filters[elem.Id,XslFoSchema.ElementTable[rdr.Name].Id] = Filter.All;
															break;

														case "1":
															filters[elem.Id,XslFoSchema.ElementTable[rdr.Name].Id] = Filter.Text;
															break;
													}
											}

										if(!rdr.IsEmptyElement)
											while(rdr.NodeType != XmlNodeType.EndElement)
												rdr.Read();
									}
								}
								}
								break;
							case XmlNodeType.EndElement:
								// An end tag at this level closes filters; clearing rdr stops the
								// outer loop.
								rdr = null;
								break;
						}
					}
				}
			}
			catch
			{
				// Any exception while loading discards the whole table instead of keeping a partly
				// filled one.
				filters = null;
			}
	}
	static Filter[,] filters;

		/// <summary>
		/// Returns the count rule for a child under a parent. Out-of-range indexes and a failed
		/// load both fall back to Filter.Block, the rule read from "0+".
		/// </summary>
		public static Filter Get(ElementName parent, ElementName child)
		{
            if (parent.Id >= elementCount || child.Id >= elementCount || filters == null)
				return Filter.Block;
			return filters[parent.Id,child.Id];
		}

        /// <summary>
        /// Number of entries in XslFoSchema.ElementTable, set before the table is built. Get treats
        /// any Id at or above it as unknown.
        /// </summary>
        static int elementCount;
	}
}
