/*
 * Abstract base for parsed XML attribute values, holding the loader context, an optional name and
 * an enabled flag.
 */
using System;

namespace Dalronia.Xml {
	abstract class XmlAttribute {
		protected XmlLoader context;

		public bool Enabled {
			get { return enabled; }
			set { enabled = value; }
		}

		protected string attributeName="";
		protected bool enabled = true;

		abstract protected void Parse(string value);

		// must be defined in paren
		abstract protected void InitDefaults();

		public XmlAttribute(XmlLoader _context) {	
			context = _context;
			InitDefaults();
		}
		
		public XmlAttribute(XmlLoader _context, string value) {	
			context = _context;
			// Every constructor that takes a value runs InitDefaults before Parse, so parsing
			// starts from the subclass defaults, and both run before any subclass constructor
			// body.
			InitDefaults();
			Parse(value);
		}

		public XmlAttribute(XmlLoader _context, string value, String name) {	
			attributeName=name;
			context = _context;
			InitDefaults();
			Parse(value);
		}

		public XmlAttribute(XmlLoader _context, string value, bool _detailed) {	
			enabled = _detailed;
			context = _context;
			InitDefaults();
			Parse(value);
		}
	} // XmlAttribute
} // namespace
