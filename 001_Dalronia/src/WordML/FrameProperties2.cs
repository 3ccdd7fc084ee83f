using System;
using System.Xml; 

namespace Dalronia.WordML {
	/// <summary>
	/// Frame settings kept as strings, with null meaning "not given" so that MergeFrom can fill
	/// gaps from a parent. dropCap and the two anchors default to non-null values, so explicit
	/// Unset flags record whether the input set them.
	/// </summary>
	internal class FrameProperties2 {
		/* attributes
		 * */
		private string dropCap;		// "w:drop-cap"			| none; drop; margin.
		private string lines;		// "w:lines"			| num
		private string width;		// "w:w"				| width
		private string height;		// "w:h"				| height
		private string vSpace;		// "w:vspace"			| num
		private string hSpace;		// "w:hspace"			| num
		private string wrap;		// "w:wrap"				| around; none;notBeside;
		private string hAnchor;		// "w:hAnchor"			| 
		private string x;		// "w:x"				| num
		private string xAlign;		// "w:xAlign"			| center; inside; left; outside; right
		private string y;		// "w:y"				| num
		private string yAlign;		// "w:yAlign"			| bottom	((frame is anchored beneath text lines on page)); center ;	inline
		private string vAnchor;	// "w:vAncor"			| text; margin; page; (corresponds to 'anchor' of 'relative-to')
		private string hRule;		// "w:hRule"			| 3 enumerated types: auto, atLeast ; exact
		private string anchorLock;		// "w:anchorLock"		| empty :)

		public bool	anchorsToPage;		// do we need to insert margins inside this frame

		public bool	dropCapUnset;		// for "dropCap"
		public bool	hAnchorUnset;		// for "hAnchor"
		public bool	vAnchorUnset;		// for "vAnchor"

		/*
			> <xsd:complexType name="CT_FramePr">
			>  <xsd:attribute name="dropCap" type="ST_DropCap"/>
			>  <xsd:attribute name="lines" type="ST_DecimalNumber"/>
			>  <xsd:attribute name="w" type="s:ST_TwipsMeasure"/>
			>  <xsd:attribute name="h" type="s:ST_TwipsMeasure"/>
			>  <xsd:attribute name="vSpace" type="s:ST_TwipsMeasure"/>
			>  <xsd:attribute name="hSpace" type="s:ST_TwipsMeasure"/>
			>  <xsd:attribute name="wrap" type="ST_Wrap"/>
			>  <xsd:attribute name="hAnchor" type="ST_HAnchor"/>
			>  <xsd:attribute name="vAnchor" type="ST_VAnchor"/>
			>  <xsd:attribute name="x" type="s:ST_SignedTwipsMeasure"/>
			>  <xsd:attribute name="xAlign" type="ST_XAlign"/>
			>  <xsd:attribute name="y" type="s:ST_SignedTwipsMeasure"/>
			>  <xsd:attribute name="yAlign" type="ST_YAlign"/>
			>  <xsd:attribute name="hRule" type="ST_HeightRule" use="optional" default="auto"/>
			>  <xsd:attribute name="anchorLock" type="ST_AnchorLock"/>
			> </xsd:complexType>
			> <xsd:complexType name="CT_FrameProperties">
			>  <xsd:sequence>
			>   <xsd:element name="noWrap" type="s:CT_OnOff" minOccurs="0" maxOccurs="1"/>
			>   <xsd:element name="prstShade" type="CT_Shading" minOccurs="0" maxOccurs="1"/>
			>  </xsd:sequence>
			>  <xsd:attribute name="framePr" type="s:ST_OnOff"/>
			> </xsd:complexType>
			> <xsd:complexType name="CT_TextBox">
			>  <xsd:sequence>
			>   <xsd:element name="div" type="CT_TextboxDiv" minOccurs="0" maxOccurs="1"/>
			>   <xsd:group ref="EG_ContentBlockContent" minOccurs="0" maxOccurs="unbounded"/>
			>  </xsd:sequence>
			>  <xsd:attribute name="id" type="s:ST_DecimalNumber"/>
			>  <xsd:attribute name="inset" type="s:ST_Coordinate32"/>
			>  <xsd:attribute name="o:extrusionok" type="s:ST_TrueFalse" default="f"/>
			>  <xsd:attribute name="inset2" type="s:ST_Coordinate32"/>
			> </xsd:complexType>
			> <xsd:complexType name="CT_TextboxDiv">
			>  <xsd:attribute name="id" type="s:ST_DecimalNumber"/>
			>  <xsd:attribute name="marginLeft" type="s:ST_TwipsMeasure"/>
			>  <xsd:attribute name="marginRight" type="s:ST_TwipsMeasure"/>
			>  <xsd:attribute name="marginTop" type="s:ST_TwipsMeasure"/>
			> </xsd:complexType>
			*/

		public FrameProperties2() {
			InitializeDefaults();
		}

		public FrameProperties2(FrameProperties2 frmPr) {
			InitializeDefaults();
			if (frmPr==null)
				return;

			dropCap=frmPr.GetDropCap();
			lines=frmPr.GetLines();

			width=frmPr.GetWidth();
			height=frmPr.GetHeight();

			vSpace=frmPr.GetVSpace();
			hSpace=frmPr.GetHSpace();
			wrap=frmPr.GetWrap();

			hAnchor=frmPr.GetHAnchor();
			vAnchor=frmPr.GetVAnchor();
			x=frmPr.GetX();
			xAlign=frmPr.GetXAlign();
			y=frmPr.GetY();
			yAlign=frmPr.GetYAlign();
			hRule=frmPr.GetHRule();
			anchorLock=frmPr.GetAnchorLock();
			anchorsToPage=frmPr.anchorsToPage;
		}

		public FrameProperties2(WordMlReader xmlr) { InitializeDefaults(); Load(xmlr); }

		/// <summary>
		/// Builds a frame from a floating table position. InitializeDefaults is not called, so the
		/// Unset flags keep the bool default false, and MergeFrom will not replace dropCap or the
		/// anchors on such a frame.
		/// </summary>
		public FrameProperties2(TableFloatingPosition position, string tableWidth) {
			//	set some default values
			dropCap="none";
			lines=null;

			width=tableWidth;
			height=null;

			vSpace=position.GetTopFromText();
			hSpace=position.GetLeftFromText();
			wrap="around";

			hAnchor=position.GetHorzAnchor();
			vAnchor=position.GetVertAnchor();
			x=position.GetTblpX();
			xAlign=position.GetTblpXSpec();
			y=position.GetTblpY();
			yAlign=position.GetTblpYSpec();
			hRule=null;
			anchorLock=null;

			// Here both anchors must be margin or page to set anchorsToPage, while Load accepts
			// either one.
			if (vAnchor=="margin" || vAnchor=="page") {
				if (hAnchor=="margin" || hAnchor=="page") {
					anchorsToPage=true;
				}
			}
		}

		protected void Load(WordMlReader xmlr) {
			if (xmlr.HasAttributes) {
				string f=null;

				f=xmlr.GetAttribute("w:drop-cap");
				if (f!=null && f.Length!=0) {
					dropCapUnset=false;
					dropCap=f;
				}

				f=xmlr.GetAttribute("w:lines");
				if (f!=null && f.Length!=0)
					lines=f;

				f=xmlr.GetAttribute("w:w");
				if (f!=null && f.Length!=0)
					width=f;

				f=xmlr.GetAttribute("w:h");
				if (f!=null && f.Length!=0)
					height=f;

				f=xmlr.GetAttribute("w:vspace");
				if (f!=null && f.Length!=0)
					vSpace=f;

				f=xmlr.GetAttribute("w:hspace");
				if (f!=null && f.Length!=0)
					hSpace=f;

				f=xmlr.GetAttribute("w:wrap");
				if (f!=null && f.Length!=0)
					wrap=f;

				// The attribute names read here are lower-case or hyphenated, such as "w:hanchor"
				// and "w:x-align", which differs from the schema names above. Only these exact
				// names are picked up.
				f=xmlr.GetAttribute("w:hanchor");
				if (f!=null && f.Length!=0) {
					hAnchorUnset=false;
					hAnchor=f;
				}

				f=xmlr.GetAttribute("w:vanchor");
				if (f!=null && f.Length!=0) {
					vAnchorUnset=false;
					vAnchor=f;
				}

				f=xmlr.GetAttribute("w:x");
				if (f!=null && f.Length!=0)
					x=f;

				f=xmlr.GetAttribute("w:x-align");
				if (f!=null && f.Length!=0)
					xAlign=f;

				f=xmlr.GetAttribute("w:y");
				if (f!=null && f.Length!=0)
					y=f;

				f=xmlr.GetAttribute("w:y-align");
				if (f!=null && f.Length!=0)
					yAlign=f;

				f=xmlr.GetAttribute("w:h-rule");
				if (f!=null && f.Length!=0)
					hRule=f;

				f=xmlr.GetAttribute("w:anchor-lock");
				if (f!=null && f.Length!=0)
					anchorLock=f;
			}

			// Evaluated after all attributes are read. Either anchor being margin or page is
			// enough; for example, vanchor="page" with hanchor left as "text" still sets the flag.
			if (vAnchor=="margin" || vAnchor=="page" || hAnchor=="margin" || hAnchor=="page") {
				anchorsToPage=true;
			}

			xmlr.MoveToElement();
		}
		
		/// <summary>
		/// Fills only the values this frame lacks from parent; values already set always win.
		/// dropCap and the anchors are taken over only while still at their default and never set
		/// by input, and only when the parent has a value other than that default.
		/// </summary>
		public void MergeFrom(FrameProperties2 parent) {
			if (parent==null)
				return;
			if (dropCap=="none" && dropCapUnset) {
				if (parent.GetDropCap()!="none")
					dropCap=parent.GetDropCap();
			}
			if (lines==null && parent.GetLines()!=null)
				lines=parent.GetLines();
			if (width==null && parent.GetWidth()!=null)
				width=parent.GetWidth();
			if (height==null && parent.GetHeight()!=null)
				height=parent.GetHeight();
			if (vSpace==null && parent.GetVSpace()!=null)
				vSpace=parent.GetVSpace();
			if (hSpace==null && parent.GetHSpace()!=null)
				hSpace=parent.GetHSpace();
			if (wrap==null && parent.GetWrap()!=null)
				wrap=parent.GetWrap();
			if (hAnchor=="text" && hAnchorUnset)
				if (parent.GetHAnchor()!="text")
					hAnchor=parent.GetHAnchor();
			if (vAnchor=="text" && vAnchorUnset)
				if (parent.GetVAnchor()!="text")
					vAnchor=parent.GetVAnchor();
			if (x==null && parent.GetX()!=null)
				x=parent.GetX();
			if (xAlign==null && parent.GetXAlign()!=null)
				xAlign=parent.GetXAlign();
			if (y==null && parent.GetY()!=null)
				y=parent.GetY();
			if (yAlign==null && parent.GetYAlign()!=null)
				yAlign=parent.GetYAlign();
			if (hRule==null && parent.GetHRule()!=null)
				hRule=parent.GetHRule();
			if (anchorLock==null && parent.GetAnchorLock()!=null)
				anchorLock=parent.GetAnchorLock();
		}

		// attributes
		public string GetDropCap() {
			return dropCap;	
		}
		public string GetLines() {
			return lines;
		}
		public string GetWidth() {
			return width;
		}
		public string GetHeight() {
			return height;
		}
		public string GetVSpace() {
			return vSpace;
		}
		public string GetHSpace() {
			return hSpace;
		}
		public string GetWrap() {
			return wrap;
		}
		public string GetVAnchor() {
			return vAnchor;
		}
		public string GetHAnchor() {
			return hAnchor;
		}
		public string GetX() {
			return x;
		}
		public string GetXAlign() {
			return xAlign;
		}
		public string GetY() {
			return y;
		}
		public string GetYAlign() {
			return yAlign;
		}
		public string GetHRule() {
			return hRule;
		}
		public string GetAnchorLock() {
			return anchorLock;
		}

		protected void InitializeDefaults() { 
			dropCap="none";	// 'none' | 'drop' | 'margin'
			lines=null;		// we need nullable attributes
			width=null;
			height=null;
			vSpace=null;
			hSpace=null;
			wrap=null;
		
			hAnchor="text";
			vAnchor="text";
			x=null;
			xAlign=null;
			y=null;
			yAlign=null;
			hRule=null;
			anchorLock=null;

			dropCapUnset=true;
			hAnchorUnset=true;
			vAnchorUnset=true;
			anchorsToPage=false;
		}
	}

		/* 
		 *	  <complexType name="CT_Ind">
		 *      <attribute name="left" type="ST_SignedTwipsMeasure" use="optional"/>
		 *      <attribute name="leftChars" type="ST_DecimalNumber" use="optional"/>
		 *      <attribute name="right" type="ST_SignedTwipsMeasure" use="optional"/>
		 *      <attribute name="rightChars" type="ST_DecimalNumber" use="optional"/>
		 *      <attribute name="hanging" type="ST_UnsignedTwipsMeasure" use="optional"/>
		 *      <attribute name="hangingChars" type="ST_DecimalNumber" use="optional"/>
		 *      <attribute name="firstLine" type="ST_UnsignedTwipsMeasure" use="optional"/>
		 *      <attribute name="firstLineChars" type="ST_DecimalNumber" use="optional"/>
		 *	  </complexType>
		 * */
	internal class Indentation {
		private string left;
		private string leftChars;
		private string right;
		private string rightChars;
		private string hanging;
		private string hangingChars;
		private string firstLine;
		private string firstLineChars;

		public Indentation() {
			InitializeDefaults();
		}

		public Indentation(Indentation indent) {
			InitializeDefaults();
			if (indent==null)
				return;

			left=indent.GetLeft();
			leftChars=indent.GetLeftChars();

			right=indent.GetRight();
			rightChars=indent.GetRightChars();

			hanging=indent.GetHanging();
			hangingChars=indent.GetHangingChars();

			firstLine=indent.GetFirstLine();
			firstLineChars=indent.GetFirstLineChars();
		}

		public Indentation(WordMlReader xmlr) {
			InitializeDefaults();
			Load(xmlr);
		}

		protected void Load(WordMlReader xmlr) { 
			if (xmlr.HasAttributes) {
				string f=null;

				f=xmlr.GetAttribute("w:left");
				if (f!=null && f.Length!=0)
					left=f;

				f=xmlr.GetAttribute("w:left-chars");
				if (f!=null && f.Length!=0)
					leftChars=f;

				f=xmlr.GetAttribute("w:right");
				if (f!=null && f.Length!=0)
					right=f;

				f=xmlr.GetAttribute("w:right-chars");
				if (f!=null && f.Length!=0)
					rightChars=f;

				f=xmlr.GetAttribute("w:hanging");
				if (f!=null && f.Length!=0)
					hanging=f;

				f=xmlr.GetAttribute("w:hanging-chars");
				if (f!=null && f.Length!=0)
					hangingChars=f;

				f=xmlr.GetAttribute("w:first-line");
				if (f!=null && f.Length!=0)
					firstLine=f;

				f=xmlr.GetAttribute("w:first-line-chars");
				if (f!=null && f.Length!=0)
					firstLineChars=f;
			}

			xmlr.MoveToElement();
		}

		// accesors
		public string GetLeft() {
			return left;
		}
		public string GetLeftChars() {
			return leftChars;
		}
		public string GetRight() {
			return right;
		}
		public string GetRightChars() {
			return rightChars;
		}
		public string GetHanging() {
			return hanging;
		}
		public string GetHangingChars() {
			return hangingChars;
		}
		public string GetFirstLine() {
			return firstLine;
		}
		public string GetFirstLineChars() {
			return firstLineChars;
		}
		
		/// <summary>
		/// Inheritance from parent style: null fields take the parent's value. Hanging values are
		/// inherited only if this level sets no first-line value, and once either hanging field is
		/// non-null, both first-line fields are cleared. So a parent hanging of 360 with a child
		/// firstLine of 200 keeps 200, while a child hanging always clears the first-line fields
		/// even when they came from the parent.
		/// </summary>
		public void MergeFrom(Indentation parent) { 
			if (parent==null)
				return;

			if (left==null && parent.left!=null)
				left=parent.left;
			if (leftChars==null && parent.leftChars!=null)
				leftChars=parent.leftChars;
			if (right==null && parent.right!=null)
				right=parent.right;
			if (rightChars==null && parent.rightChars!=null)
				rightChars=parent.rightChars;

			// If the hanging or hanging_chars attribute is set on the
			// direct formatting, and either firstLine or firstLineChars is
			// set on the direct formatting,
			// then firstLine and firstLineChars shall not apply
			if (hanging==null && firstLine==null && firstLineChars==null && parent.hanging!=null)
				hanging=parent.hanging;
			if (hangingChars==null && firstLine==null && firstLineChars==null && parent.hangingChars!=null)
				hangingChars=parent.hangingChars;
			if (firstLine==null && parent.firstLine!=null)
				firstLine=parent.firstLine;
			if (firstLineChars==null && parent.firstLineChars!=null)
				firstLineChars=parent.firstLineChars;

			if (hanging!=null || hangingChars!=null) {
				firstLine=null;
				firstLineChars=null;
			}
		}

		/// <summary>
		/// Overwrites any hanging value already present, whether read or merged.
		/// </summary>
		public void ApplyDefaultHanging() { 
			// default hanging indent
			hanging="1000";
		}
		protected void InitializeDefaults() { 
			left=null;
			leftChars=null;		// nullable value = 100 * lines of characters
			right=null;
			rightChars=null;
			hanging=null;
			hangingChars=null;
			firstLine=null;
			firstLineChars=null;
		}
	}

		/*	<w:pBdr>
				<w:top w:val="single" w:sz="18" wx:bdrwidth="30" w:space="4" w:color="#52638B"/>
				<w:left w:val="single" w:sz="18" wx:bdrwidth="30" w:space="4" w:color="#52638B"/>
				<w:bottom w:val="single" w:sz="18" wx:bdrwidth="30" w:space="4" w:color="#52638B"/>
				<w:right w:val="single" w:sz="18" wx:bdrwidth="30" w:space="4" w:color="#52638B"/>
				<w:between w:val="single" w:sz="18" wx:bdrwidth="30" w:space="4" w:color="#52638B"/>
			</w:pBdr>*/
	internal class ParagraphBorders {
		private BorderStyle top;
		private BorderStyle left;
		private BorderStyle bottom;
		private BorderStyle right;
		private BorderStyle between;

		public ParagraphBorders() {
			InitializeDefaults();
		}

		/// <summary>
		/// The between border is not copied and stays an empty BorderStyle.
		/// </summary>
		public ParagraphBorders(ParagraphBorders borders) {
			InitializeDefaults();
			if (borders==null)
				return;

			top=new BorderStyle(borders.GetTop());
			left=new BorderStyle(borders.GetLeft());
			bottom=new BorderStyle(borders.GetBottom());
			right=new BorderStyle(borders.GetRight());
		}

		public ParagraphBorders(WordMlReader xmlr) {
			InitializeDefaults();
			Load(xmlr);
		}

		protected void Load(WordMlReader xmlr) {
			xmlr.MoveToElement();

			if (!(xmlr.IsEmptyElement)) {
				// Each edge child is read by BorderStyle from the current node; edges not present
				// keep their empty default.
				while (xmlr.Read() && (XmlNodeType.EndElement != xmlr.NodeType || !xmlr.Name.Equals("w:pBdr"))) { 
					switch (xmlr.Name) { 
						case "w:top":
							top=new BorderStyle(xmlr);
							break;
						case "w:left":
							left=new BorderStyle(xmlr);
							break;
						case "w:bottom":
							bottom=new BorderStyle(xmlr);
							break;
						case "w:right":
							right=new BorderStyle(xmlr);
							break;
						case "w:between":
							between=new BorderStyle(xmlr);
							break;
					}
				}	
			}
		}

		// accesors
		public BorderStyle GetTop() {
			return top;
		}
		public BorderStyle GetLeft() {
			return left;
		}
		public BorderStyle GetBottom() {
			return bottom;
		}
		public BorderStyle GetRight() {
			return right;
		}
		public BorderStyle GetBetween() {
			return between;
		}
		
		protected void InitializeDefaults() {
			top=new BorderStyle();
			left=new BorderStyle();
			bottom=new BorderStyle();
			right=new BorderStyle();
			between=new BorderStyle();
		}
	}
}
