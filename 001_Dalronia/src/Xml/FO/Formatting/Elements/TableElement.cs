/*
 * Checks a table's children after they are set and groups loose cells into rows. SetContents warns
 * about an empty table and returns null for it. It also warns when rows and cells are mixed, and
 * it calls NormalizeTableRows whenever cells are present. NormalizeTableRows groups the cells into
 * new row elements using their starts-row and ends-row attributes and appends those rows to the
 * contents. Create builds the element and hands it to generic content parsing.
 */
using IAttributeCollection = Dalronia.Xml.IAttributeCollection;
using IElementSelf = Dalronia.Xml.IDocumentElement;
using ElementType = Dalronia.Xml.PropertyName;
#pragma warning disable
using System.Collections;
using Dalronia.Core;
using Dalronia.Unicode;
using Dalronia.Xml.FO.Flow.Iterators;
using System.Xml;

namespace Dalronia.Xml.FO.Formatting.Elements
{
	internal class TableElement : FoElement    // Table
	{
		public TableElement(ElementType name, IXmlElement parentElement, ElementContext context, IXmlLineInfo lineInfo)
			: base(name, parentElement, context, lineInfo)
		{

		}

		public override IXmlElement SetContents(IAttributeCollection attributes, IList items, ProgressTracker tracker)
		{
			// The base call runs first so that the counts below see the new children.
			IXmlElement el = base.SetContents(attributes, items, tracker);
			int tableRowCount = Count(XslFoSchema.TableRowElement);
			int tableCellCount = Count(XslFoSchema.TableCellElement);
			// With neither rows nor cells, a warning carrying the element's location is recorded
			// and null is returned instead of the element.
			if(tableRowCount == 0 && tableCellCount == 0)
			{
				string warning = "Empty " + Name.Name + ". Element skipped.";
				tracker.Warnings.Add(new Warning(warning, "FO", ErrorLocation.Create((FoElement)this)));

				return null;
			}
			// A non-zero product means both counts are positive. The mix is warned about and the
			// cells are grouped into rows.
			if(tableRowCount * tableCellCount != 0)
			{	
				string msg = "Fo:table-rows and fo:table-cells int the " + Name.Name + " concurrently.";
                tracker.Warnings.Add(new Warning(msg, "FO", ErrorLocation.Create((FoElement)this)));

				NormalizeTableRows();
			}
			// Covers the cell-only case. After the mixed case has run, rows already exist and this
			// branch is skipped.
			if(Count(XslFoSchema.TableRowElement) == 0)
			{
				NormalizeTableRows();
			}

			return el;
		}
		
        public void NormalizeTableRows()
	    {
		    bool En = false;
		    int cc = Count(XslFoSchema.TableCellElement);
		    // The first row is created before the loop. Each time a row closes, a new row and a
		    // new cell list replace the current ones.
		    FoElement newr = new FoElement(XslFoSchema.TableRowElement, this, null, this);
		    ArrayList rc = new ArrayList();
		    
            for (int i=0; i<cc; i++)
            {
                FoElement c = this[i, XslFoSchema.TableCellElement];
                // A cell whose starts-row or ends-row attribute has Type 1 closes the row being
                // built. An ends-row cell joins that row first, and a starts-row cell opens the
                // next one. Example: cells A, B (ends-row), C: A and B form one row, and C forms a
                // second row after the loop.
                if (c[XslFoSchema.StartsRowAttribute].Type == 1) En = true;

                if (c[XslFoSchema.EndsRowAttribute].Type == 1)
                {
                    En = true;
                    rc.Add (c);
                }
                
                if (En)
                {
                    // An empty pending list is skipped, so a starts-row on the first cell creates
                    // no empty row.
                    if (rc.Count>0)
                    {
                        newr.Contents = rc;
                        contents.Add(newr);
                    }
                    
                    newr = new FoElement(XslFoSchema.TableRowElement, this, null, this);
                    rc = new ArrayList ();
                    
                    if (c[XslFoSchema.StartsRowAttribute].Type == 1) rc.Add(c);
                    En = false;
                    
                }
                else rc.Add(c);
            }
            // Cells after the last closing cell form a final row.
            if (rc.Count>0)
            {
                newr.Contents = rc;
                contents.Add(newr);
            }
            
        }

        public static IXmlElement Create(ElementType name, XmlReader reader, Dalronia.Xml.ElementTree.Factory factory, IXmlElement parentElement, IElementSelf context, IXmlLineInfo lineInfo)
		{
            TableElement el = new TableElement(name, parentElement, context as ElementContext, lineInfo);
			return factory.ParseElementContent(el, parentElement, null);
		}
	}
}
