/*
 * Page-master cursors that choose the layout for each successive page of a page sequence.
 * RepeatablePageMaster hands out one page master for a counted number of pages.
 * PageMasterReference accepts or rejects a page by position, odd/even and blank conditions.
 * ConditionalPageMasterSet holds such references and, for each page, uses the first one whose
 * conditions match. Callers pass the page's properties to MoveNext and, when it returns true, call
 * Current to build the layout; Clone yields a cursor with the same remaining count and selection.
 */
using LayoutConfig = Dalronia.Xml.FO.Formatting.FoOptions;
using MasterReference = Dalronia.Xml.INamedAttribute;
using FoAttribute = Dalronia.Xml.FO.IAttributeValue;
using SourceInfo = Dalronia.Xml.FO.ErrorLocation;
namespace Dalronia.Xml.FO.Core.PageMasters {
using System;
using System.Collections;
using Dalronia.Xml.FO.Formatting;
internal class ConditionalPageMasterSet
	: IPageMasterCursor
	{
	/// <summary>
	/// Number of MoveNext calls that may still consume a page; reaching 0 ends the set.
	/// </summary>
	private int remainingRepeats;
	private ArrayList alternatives;
	internal PageMasterReference currentChild;
	public ConditionalPageMasterSet(ArrayList alternativeList, int repeats,PageMasterReference current)
		{
		alternatives = alternativeList;
		remainingRepeats = repeats;
		currentChild = current;
		}
	public static ConditionalPageMasterSet Create(Dalronia.Xml.FO.Formatting.Elements.FoElement element,PageSequence sequence)
		{
		if(element!=null)
			{
			int count = 1;
			FoAttribute max = null;
			// maximum-repeats is read only for the alternatives element, and any other element
			// gets a single page. A type code of 1 gives -1; otherwise the length value is
			// truncated, so 2.7 becomes 2.
			if(element.Name == XslFoSchema.RepeatablePageMasterAlternativesElement)
				{
				max = element[XslFoSchema.MaximumRepeatsAttribute];
				if(max.Type==1)
					count = -1;
				else
					count = (int)max.ToLength(null,0).Value;
				}
			ArrayList alternavives = new ArrayList();
			if(element.Contents != null)
				{
				foreach(Dalronia.Xml.FO.Formatting.Elements.FoElement child in element.Contents)
					{
					// Children that yield no reference, having no usable or no defined master, are
					// dropped after their own warnings; the surviving alternatives keep document
					// order.
					PageMasterReference child2 = PageMasterReference.Create(child,sequence);
					if(child2 != null)
						{
						alternavives.Add(child2);
						}
					}
				}
			// An alternatives element with no usable child yields null rather than an empty set.
			if(alternavives.Count == 0)
				{
				sequence.Report.Warnings.Add(new Dalronia.Core.Warning("Must be at least one conditional-page-master-reference.","FO",SourceInfo.Create(element)));
				return null;
				}
			return new ConditionalPageMasterSet(alternavives,count,null);
			}
		return null;
		}
	public IPageMasterCursor Clone()
		{
		// The alternatives list is shared with the clone, not copied; the references in it hold no
		// state that MoveNext changes.
		return new ConditionalPageMasterSet(alternatives,remainingRepeats,currentChild);
		}
	public bool MoveNext(bool isBlank,bool isFirst,bool isOdd,bool isLast)
		{
		if(remainingRepeats==0)
			return false;
		// Each page uses one repeat, as in RepeatablePageMaster; a count of -1 goes down without
		// ever reaching zero.
		remainingRepeats--;
		currentChild = null;
		// The first match wins, so the order of the alternatives decides which master applies when
		// several match. A repeat is consumed even when none matches, and currentChild then stays
		// null, so Current returns null.
		foreach(PageMasterReference item in alternatives)
			{
			if(item.MoveNext(isBlank,isFirst,isOdd,isLast))
				{
				currentChild = item;
				return true;
				}
			}
		return false;
		}
	public PageLayout Current(int pageNumber,Dalronia.Xml.FO.Borders.FlowBox box,LayoutConfig config,Dalronia.Xml.FO.Formatting.Elements.FoElement element)
		{
		if(currentChild!=null)
			return currentChild.Current(pageNumber,box,config,element);
		return null;
		}
	}
internal class PageMasterReference
	: IPageMasterCursor
	{
	private int oddOrEven;
	private int pagePosition;
	private int blankOrNotBlank;
	internal PageMaster pageMaster;
	public PageMasterReference(PageMaster master,int oddOrEvenType,int pagePositionType, int blankType)
		{
		pageMaster = master;
		oddOrEven = oddOrEvenType;
		pagePosition = pagePositionType;
		blankOrNotBlank = blankType;
		}
	public static PageMasterReference Create(Dalronia.Xml.FO.Formatting.Elements.FoElement element,PageSequence sequence)
		{
		if(element!=null)
			{
			MasterReference master = element[XslFoSchema.MasterReferenceAttribute] as MasterReference;
			// The master-reference attribute is dropped only when its text is empty and no page
			// master is found under its name. master-name is then tried as a fallback, with a
			// warning when it succeeds.
			if(master != null && master.ToString().Length == 0 && sequence.FindPageMaster(master.Name) == null)
				master = null;
			if(master == null)
				{
				master = element[XslFoSchema.MasterNameAttribute] as MasterReference;
				if(master != null && master.Name.Name.Length==0 && sequence.FindPageMaster(master.Name) == null)
					master = null;
				if(master == null)
					{
					sequence.Report.Warnings.Add(new Dalronia.Core.Warning("Master-reference required. Element skipped.","FO",SourceInfo.Create(element)));
					return null;
					}
				else
					sequence.Report.Warnings.Add(new Dalronia.Core.Warning("Master-name is used instead of master-reference.","FO",SourceInfo.Create(element)));
				}
			PageMaster tmp = sequence.FindPageMaster(master.Name);
			if(tmp != null)
				return new PageMasterReference(tmp, element[XslFoSchema.OddOrEvenAttribute].Type, element[XslFoSchema.PagePositionAttribute].Type, element[XslFoSchema.BlankOrNotBlankAttribute].Type);
			sequence.Report.Warnings.Add(new Dalronia.Core.Warning("Master-reference "+master+" is undefined.","FO",SourceInfo.Create(element)));
			return null;
			}
		return null;
		}
	public IPageMasterCursor Clone()
		{
		return new PageMasterReference(pageMaster,oddOrEven,pagePosition,blankOrNotBlank);
		}
	/// <summary>
	/// Each of the three conditions must pass, and a code not listed in a switch imposes no
	/// condition. Position 2 needs the first page, 3 the last, 1 a page that is both, and 4
	/// neither. Odd-or-even 2 rejects odd pages and 1 rejects even ones. Blank 1 needs a blank page
	/// and 2 a non-blank one. Example: codes odd 1, position 2, blank 2 accept a first, odd,
	/// non-blank page and reject every later page.
	/// </summary>
	public bool MoveNext(bool isBlank,bool isFirst,bool isOdd,bool isLast)
		{
		switch(pagePosition)
			{
			case 2:
				if(!isFirst)
					return false;
				break;
			case 3:
				if(!isLast)
					return false;
				break;
			case 1:
				if(!isFirst || !isLast)
					return false;
				break;
			case 4:
				if(isFirst || isLast)
					return false;
				break;
			}
		switch(oddOrEven)
			{
			case 2:
				if(isOdd)
					return false;
				break;
			case 1:
				if(!isOdd)
					return false;
				break;
			}
		switch(blankOrNotBlank)
			{
			case 1:
				if(!isBlank)
					return false;
				break;
			case 2:
				if(isBlank)
					return false;
				break;
			}
		return true;
		}
	public PageLayout Current(int pageNumber,Dalronia.Xml.FO.Borders.FlowBox box,LayoutConfig config,Dalronia.Xml.FO.Formatting.Elements.FoElement element)
		{
		return pageMaster.CreateLayout(pageNumber,box,config,element);
		}
	}
internal class RepeatablePageMaster
	: IPageMasterCursor
	{
	private int remainingRepeats;
	internal PageMaster pageMaster;
	public RepeatablePageMaster(PageMaster master, int repeats)
		{
		pageMaster = master;
		remainingRepeats = repeats;
		}
	public static RepeatablePageMaster Create(Dalronia.Xml.FO.Formatting.Elements.FoElement element,PageSequence sequence)
		{
		if(element!=null)
			{
			MasterReference master = element[XslFoSchema.MasterReferenceAttribute] as MasterReference;
			if(master != null && master.ToString().Length == 0 && sequence.FindPageMaster(master.Name) == null)
				master = null;
			if(master == null)
				{
				master = element[XslFoSchema.MasterNameAttribute] as MasterReference;
				if(master != null && master.ToString().Length == 0 && sequence.FindPageMaster(master.Name) == null)
					master = null;
				if(master == null)
					{
					sequence.Report.Warnings.Add(new Dalronia.Core.Warning("Master-reference required. Element skipped.","FO",SourceInfo.Create(element)));
					return null;
					}
				else
					sequence.Report.Warnings.Add(new Dalronia.Core.Warning("Master-name is used instead of master-reference.","FO",SourceInfo.Create(element)));
				}
			PageMaster tmp = sequence.FindPageMaster(master.Name);
			int count = 1;
			// Only repeatable-page-master-reference reads maximum-repeats; any other element keeps
			// count 1, so its cursor serves exactly one page.
			if(element.Name == XslFoSchema.RepeatablePageMasterReferenceElement)
				{
				FoAttribute max = element[XslFoSchema.MaximumRepeatsAttribute];
				if(max.Type==1)
					count = -1;
				else
					count = (int)max.ToLength(null,0).Value;
				}
			if(tmp != null)
				return new RepeatablePageMaster(tmp,count);
			sequence.Report.Warnings.Add(new Dalronia.Core.Warning("Master-reference "+master+" is undefined.","FO",SourceInfo.Create(element)));
			return null;
			}
		return null;
		}
	public IPageMasterCursor Clone()
		{
		return new RepeatablePageMaster(pageMaster,remainingRepeats);
		}
	/// <summary>
	/// Ignores the page properties and only counts: a count of 3 gives true on three calls and
	/// false from the fourth call on.
	/// </summary>
	public bool MoveNext(bool isBlank,bool isFirst,bool isOdd,bool isLast)
		{
		if(remainingRepeats==0)
			return false;
		remainingRepeats--;
		return true;
		}
	public PageLayout Current(int pageNumber,Dalronia.Xml.FO.Borders.FlowBox box,LayoutConfig config,Dalronia.Xml.FO.Formatting.Elements.FoElement element)
		{
		return pageMaster.CreateLayout(pageNumber,box,config,element);
		}
	}
}
