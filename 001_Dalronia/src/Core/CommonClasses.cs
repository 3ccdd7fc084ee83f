namespace Dalronia.Core
{
	using System;
	using System.IO;
	using System.Collections;

	/// <summary>
	/// Wraps a settings dictionary holding a square position as the two integer entries "XSquare"
	/// and "YSquare". Each getter casts the entry with as, so an absent or non-integer entry gives
	/// null and reading IntValue then throws.
	/// </summary>
	internal class SquarePosition : SettingsBase
	{
		public SquarePosition(PdfDirectObject obj) : base(obj)
		{
		}

		public int XSquare
		{
			get
			{
				return (int) (this.Dictionary["XSquare"] as PdfInteger).IntValue;
			}
			set
			{
				this.Dictionary["XSquare"] = PdfObjectFactory.CreateInteger(value);
			}
		}

		public int YSquare
		{
			get
			{
				return (int) (this.Dictionary["YSquare"] as PdfInteger).IntValue;
			}
			set
			{
				this.Dictionary["YSquare"] = PdfObjectFactory.CreateInteger(value);
			}
		}
	}

	/// <summary>
	/// Holds box dimensions. Width and Height must be present as PDF integers or their getters
	/// throw. Width2 and Height2 are optional and read back as int.MinValue when absent.
	/// </summary>
	internal class BoxSize : SettingsBase
	{
		public BoxSize(PdfDirectObject obj) : base(obj)
		{
		}
	
		public int Width
		{
			get
			{
				return (int) (this.Dictionary["Width"] as PdfInteger).IntValue;
			}
			set
			{
				this.Dictionary["Width"] = PdfObjectFactory.CreateInteger(value);
			}
		}

		public int Height
		{
			get
			{
				return (int) (this.Dictionary["Height"] as PdfInteger).IntValue;
			}
			set
			{
				this.Dictionary["Height"] = PdfObjectFactory.CreateInteger(value);
			}
		}

		/// <summary>
		/// When the entry is missing or is not a PdfInteger, this returns int.MinValue. Callers
		/// test for that value rather than for 0, so a stored int.MinValue cannot be told apart
		/// from no entry.
		/// </summary>
		public int Width2
		{
			get
			{
				PdfInteger number = this.Dictionary["Width2"] as PdfInteger;
				if(number == null)
				{
					return int.MinValue;
				}
				return (int) number.IntValue;
			}
			set
			{
				this.Dictionary["Width2"] = PdfObjectFactory.CreateInteger(value);
			}
		}

		/// <summary>
		/// Follows the same rule as Width2. A missing or non-integer "Height2" reads as
		/// int.MinValue.
		/// </summary>
		public int Height2
		{
			get
			{
				PdfInteger number = this.Dictionary["Height2"] as PdfInteger;
				if(number == null)
				{
					return int.MinValue;
				}
				return (int) number.IntValue;
			}
			set
			{
				this.Dictionary["Height2"] = PdfObjectFactory.CreateInteger(value);
			}
		}
	}


	/// <summary>
	/// Maps string keys in the wrapped dictionary to Halftone wrappers, which Resources.Get
	/// resolves. "Default" is one such key with its own property.
	/// </summary>
	internal class ResourceCollection : Halftone
	{
		public ResourceCollection(PdfDirectObject obj) : base(obj)
		{
		}

		/// <summary>
		/// The getter returns null when the entry is not a PdfDirectObject, so a missing key never
		/// reaches Resources.Get. The setter stores value.Dictionary, so assigning null throws.
		/// </summary>
		public Halftone this[string key]
		{
			get
			{
				PdfDirectObject number = this.Dictionary[key] as PdfDirectObject;
				if(number == null)
				{
					return null;
				}
				else
				{
					return Resources.Get(number, typeof(Halftone)) as Halftone;
				}
			}
			set
			{
				this.Dictionary[key] = value.Dictionary;
			}
		}

		/// <summary>
		/// Unlike the indexer, this getter hands the raw "Default" entry to Resources.Get without a
		/// null test.
		/// </summary>
		public Halftone Default
		{
			get
			{
				return Resources.Get(this.Dictionary["Default"], typeof(Halftone)) as Halftone;
			}
			set
			{
				this.Dictionary["Default"] = value.Dictionary;
			}
		}
	}


	/// <summary>
	/// Assembly-level attribute that carries a byte key decoded from the Base64 text given where
	/// the attribute is applied.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	internal class EncodedKeyAttribute : System.Attribute
	{
		public readonly byte[] Key;

		public EncodedKeyAttribute(string text)
		{
			// Null text is replaced by string.Empty so FromBase64String is never called with null.
			// Text that is not valid Base64 throws inside the call, and the catch then sets Key to
			// a one-element array. After construction Key is never null.
			try
			{
				Key = System.Convert.FromBase64String(text ?? string.Empty);
			}
			catch 
			{
				Key = new byte[1];
			}
		}
	}

	internal class ElementFactory : PdfWrapper
	{
		internal ElementFactory(PdfDirectObject obj) : base(obj){}

		/// <summary>
		/// Chooses a destination wrapper by the kind of PDF object: a PdfString gives a
		/// NamedDestination and a PdfArray gives an ExplicitDestination. A PdfName and any other
		/// object give null, so callers must handle null.
		/// </summary>
		internal static PdfWrapper Factory(PdfDirectObject obj)
		{
			if(obj is PdfString)
			{
				return new NamedDestination(obj);
			}
			else if(obj is PdfArray)
			{
				return new Dalronia.Core.ExplicitDestination(obj);
			}
			else if(obj is PdfName)
			{
				return null;
			}
			else 
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Wraps an "OBJR" dictionary that links a page ("Pg") to an owning object ("StmOwn").
	/// </summary>
	internal class ObjectReference : PdfWrapper
	{
		public const string Type = "OBJR";


		public ObjectReference(PdfDirectObject obj) : base(obj){}


		public static Dalronia.Core.PdfWrapper Factory(Dalronia.Core.PdfDirectObject obj)
		{
			return new Dalronia.Core.ObjectReference(obj);
		}

		/// <summary>
		/// The getter reads "Pg" through the two-argument indexer with false and accepts only a
		/// PdfFontReference. It returns null when that is absent or the reference has no Document.
		/// Otherwise it looks the page up in that document's page collection by the reference. The
		/// setter stores value.Reference.
		/// </summary>
		public Page Page
		{
			get
			{
				Dalronia.Core.PdfFontReference reference = this.Dictionary["Pg", false] as Dalronia.Core.PdfFontReference;
				if(reference == null || reference.Document == null)
				{
					return null;
				}
				return reference.Document.Pages[reference];
			}
			set
			{
				this.Dictionary["Pg"] = value.Reference;
			}
		}


		/// <summary>
		/// "StmOwn" is resolved through Resources.Get as a PdfBaseObject, and the getter returns
		/// null when the entry is not a direct object. The setter stores value.PdfObject.
		/// </summary>
		internal Dalronia.Core.PdfBaseObject Owner
		{
			get
			{
				Dalronia.Core.PdfDirectObject owner = this.Dictionary["StmOwn"] as Dalronia.Core.PdfDirectObject;
				if(owner == null)
				{
					return null;
				}
				return Dalronia.Core.Resources.Get(owner, typeof(Dalronia.Core.PdfBaseObject)) as Dalronia.Core.PdfBaseObject;
			}
			set
			{
				this.Dictionary["StmOwn"] = value.PdfObject;
			}
		}
	}

	/// <summary>
	/// Wraps an image description with a file path "F", a two-slot "Aspect" array of width and
	/// height, a "Rotate" angle, and a "Poster" entry that is a boolean or a stream. Width and
	/// Height share the cached aspect field.
	/// </summary>
	internal class PageImage : PdfWrapper
	{
		/// <summary>
		/// Cache of the "Aspect" array. It is filled by the first Width or Height read, or created
		/// by the first Width or Height write.
		/// </summary>
		private PdfArray aspect;

		public PageImage(PdfDirectObject obj) : base(obj){}

		public static PdfWrapper Factory(PdfDirectObject obj)
		{
			return new PageImage(obj);
		}

		/// <summary>
		/// Starts from a new empty dictionary. The Image setter writes value.Path back into "F" as
		/// a PDF string.
		/// </summary>
		public static PageImage Create(string path)
		{
			PageImage image = new PageImage(Dalronia.Core.PdfObjectFactory.CreateDictionary());
			image.Image = new FileSource(PdfObjectFactory.CreateString(path));
			return image;
		}

		/// <summary>
		/// Rotate goes through the checked setter, so for example rotate 45 throws after the image
		/// has already been built, while 270 is accepted.
		/// </summary>
		public static PageImage Create(string path, int rotate)
		{
			PageImage image = Create(path);
			image.Rotate = rotate;
			return image;
		}

		public FileSource Image
		{
			get
			{
				return Resources.Get(this.Dictionary["F"], typeof(FileSource)) as FileSource;
			}
			set
			{
				this.Dictionary["F"] = PdfObjectFactory.CreateString(value.Path);
			}
		}

		/// <summary>
		/// The first read caches the "Aspect" array, and later reads use the cache without looking
		/// at the dictionary again. With no array the getter returns 0. Setting Width before any
		/// read creates a fresh two-slot array and stores it over any existing "Aspect" entry.
		/// </summary>
		public int Width
		{
			get
			{
				if(aspect != null)
				{
					return (int)(aspect[0] as PdfInteger).IntValue;
				}
				aspect = this.Dictionary["Aspect"] as Dalronia.Core.PdfArray;
				if(aspect == null)
				{
					return 0;
				}
				return (int)(aspect[0] as PdfInteger).IntValue;
			}
			set
			{
				if(aspect == null)
				{
					aspect = Dalronia.Core.PdfObjectFactory.CreateArray(2);
				}
				aspect[0] = Dalronia.Core.PdfObjectFactory.CreateInteger(value);
				this.Dictionary["Aspect"] = aspect;
			}
		}

		/// <summary>
		/// Mirrors Width but uses slot 1 of the shared aspect array. Setting both Width and Height
		/// writes into the same cached array.
		/// </summary>
		public int Height
		{
			get
			{
				if(aspect != null)
				{
					return (int)(aspect[1] as PdfInteger).IntValue;
				}
				aspect = this.Dictionary["Aspect"] as Dalronia.Core.PdfArray;
				if(aspect == null)
				{
					return 0;
				}
				return (int)(aspect[1] as PdfInteger).IntValue;
			}
			set
			{
				if(aspect == null)
				{
					aspect = Dalronia.Core.PdfObjectFactory.CreateArray(2);
				}
				aspect[1] = Dalronia.Core.PdfObjectFactory.CreateInteger(value);
				this.Dictionary["Aspect"] = aspect;
			}
		}

		/// <summary>
		/// A missing entry reads as 0. Both read and write throw unless the value is a multiple of
		/// 90. For example, -90 passes because -90 % 90 is 0 in C#, and 100 fails.
		/// </summary>
		public int Rotate
		{
			get
			{
				PdfInteger number = this.Dictionary["Rotate"] as PdfInteger;
				if(number == null)
				{
					return 0;
				}
				if(number.IntValue % 90 != 0)
				{
					throw new System.Exception("Illegal Rotate value");
				}
				return number.IntValue;
			}
			set
			{
				if(value % 90 != 0)
				{
					throw new System.Exception("Illegal Rotate value");
				}
				this.Dictionary["Rotate"] = Dalronia.Core.PdfObjectFactory.CreateInteger(value);
			}
		}

		/// <summary>
		/// The getter checks in order: a missing entry gives Hidden, a PDF null gives Inherited,
		/// and a stream or a true boolean gives Shown. Any other non-boolean entry makes the
		/// as-cast null, and reading Value throws.
		/// </summary>
		public Slot PosterState
		{
			get
			{
				Dalronia.Core.PdfBaseObject poster = this.Dictionary["Poster"];
				if(poster == null)
				{
					return Slot.Hidden;
				}
				else if(poster.ObjectType == PdfObjectType.Null)
				{
					return Slot.Inherited;
				}
				else if(poster is Dalronia.Core.PdfStream || (poster as Dalronia.Core.PdfBoolean).Value == true)
				{
					return Slot.Shown;
				}
				else
				{
					return Slot.Hidden;
				}
			}
			// Only Hidden and Shown write anything. Other Slot values, such as Inherited, leave
			// "Poster" unchanged. Writing here replaces any poster stream with a boolean.
			set
			{
				switch(value)
				{
					case Slot.Hidden:
						this.Dictionary["Poster"] = Dalronia.Core.PdfObjectFactory.CreateBoolean(false);
						break;
					case Slot.Shown:
						this.Dictionary["Poster"] = Dalronia.Core.PdfObjectFactory.CreateBoolean(true);
						break;
				}
			}
		}

		/// <summary>
		/// Shares the "Poster" key with PosterState but returns a value only when the entry is a
		/// stream. Assigning null removes the key, after which PosterState reads Hidden.
		/// </summary>
		public AlternateImage Poster
		{
			get
			{
				Dalronia.Core.PdfStream stream = this.Dictionary["Poster"] as Dalronia.Core.PdfStream;
				if(stream == null)
				{
					return null;
				}
				return Dalronia.Core.Resources.Get(stream, typeof(AlternateImage)) as AlternateImage;
			}
			set
			{
				if(value == null)
				{
					this.Dictionary.Remove("Poster");
				}
				else
				{
					this.Dictionary["Poster"] = value.PdfObject;
				}
			}
		}
	}

	/// <summary>
	/// Accesses named destinations through a NameTree over the catalog's "Names" dictionary under
	/// the "Dests" key.
	/// </summary>
	internal class DestinationCollection : IEnumerable
	{
		private Document document;
		private NameTree names;


		public DestinationCollection(Document document)
		{
			this.document = document;
			names = new NameTree(document.Catalog["Names"] as PdfDictionary, "Dests", Int32.MaxValue);
		}

		/// <summary>
		/// The getter resolves the tree entry to an ElementFactory through Resources.Get. The
		/// setter re-reads the catalog "Names" entry into names.Root on each call. If that entry is
		/// absent, it creates a dictionary and stores it in both the catalog and the tree before
		/// adding anything. The value's PDF object is added to document.Objects, and the object
		/// that Add returns is what gets stored under the name.
		/// </summary>
		public ElementFactory this[string name]
		{
			get
			{
				return Resources.Get(names[name], typeof(ElementFactory)) as ElementFactory;
			}
			set
			{
				if((names.Root = document.Catalog["Names"] as PdfDictionary) == null)
				{
					document.Catalog["Names"] = names.Root = PdfObjectFactory.CreateDictionary();
				}
				names[name] = (PdfBaseObject)this.document.Objects.Add(value.PdfObject);
			}
		}

		/// <summary>
		/// Enumeration is passed straight to the NameTree.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return names.GetEnumerator();
		}
	}
	/// <summary>
	/// A "NavNode" dictionary with two actions ("NA", "PA"), neighbour links ("Next", "Prev") and a
	/// duration ("Dur").
	/// </summary>
	internal class NavigationNode : PdfWrapper
	{
		public const string Type = "NavNode";

		public static Dalronia.Core.PdfWrapper Factory(Dalronia.Core.PdfDirectObject obj)
		{
			return new Dalronia.Core.NavigationNode(obj);
		}
	

		public NavigationNode(PdfDirectObject obj) : base(obj){}


		/// <summary>
		/// This property is used to access NA element.
		/// </summary>
		public Dalronia.Core.ActionBase Action
		{
			get
			{
				Dalronia.Core.PdfDictionary dictionary = this.Dictionary["NA"] as Dalronia.Core.PdfDictionary;
				if(dictionary == null)
				{
					return null;
				}
				return Dalronia.Core.Resources.Get(dictionary, typeof(Dalronia.Core.ActionBase)) as Dalronia.Core.ActionBase;
			}
			set
			{
				this.Dictionary["NA"] = value.Dictionary;
			}
		}


		/// <summary>
		/// This property is used to access PA element.
		/// </summary>
		public Dalronia.Core.ActionBase PageAction
		{
			get
			{
				Dalronia.Core.PdfDictionary dictionary = this.Dictionary["PA"] as Dalronia.Core.PdfDictionary;
				if(dictionary == null)
				{
					return null;
				}
				return Dalronia.Core.Resources.Get(dictionary, typeof(Dalronia.Core.ActionBase)) as Dalronia.Core.ActionBase;
			}
			set
			{
				this.Dictionary["PA"] = value.Dictionary;
			}
		}


		/// <summary>
		/// This property is used to access Next element.
		/// </summary>
		public Dalronia.Core.NavigationNode Next
		{
			// The getter accepts only a dictionary and resolves it through Resources.Get. The
			// setter writes only this node's "Next", so the other node's "Prev" has to be set
			// separately to keep the chain consistent in both directions.
			get
			{
				Dalronia.Core.PdfDictionary dictionary = this.Dictionary["Next"] as Dalronia.Core.PdfDictionary;
				if(dictionary == null)
				{
					return null;
				}
				return Dalronia.Core.Resources.Get(dictionary, typeof(Dalronia.Core.NavigationNode)) as Dalronia.Core.NavigationNode;
			}
			set
			{
				this.Dictionary["Next"] = value.Dictionary;
			}
		}

		/// <summary>
		/// This property is used to access Prev element.
		/// </summary>
		public Dalronia.Core.NavigationNode Prev
		{
			get
			{
				Dalronia.Core.PdfDictionary dictionary = this.Dictionary["Prev"] as Dalronia.Core.PdfDictionary;
				if(dictionary == null)
				{
					return null;
				}
				return Dalronia.Core.Resources.Get(dictionary, typeof(Dalronia.Core.NavigationNode)) as Dalronia.Core.NavigationNode;
			}
			set
			{
				this.Dictionary["Prev"] = value.Dictionary;
			}
		}


		/// <summary>
		/// This property is used to access Dur element.
		/// </summary>
		public double Duration
		{
			// Reads as NaN when "Dur" is missing or not a PdfReal, so callers test with
			// double.IsNaN rather than comparing to 0.
			get
			{
				Dalronia.Core.PdfReal real = this.Dictionary["Dur"] as Dalronia.Core.PdfReal;
				if(real == null)
				{
					return Double.NaN;
				}
				return (double)real.DoubleValue;
			}
			set
			{
				this.Dictionary["Dur"] = Dalronia.Core.PdfObjectFactory.CreateReal(value);
			}
		}
	}

	/// <summary>
	/// Holds "Creator" and "Subtype" as PDF names. Each getter throws if its entry is missing or is
	/// not a name.
	/// </summary>
	internal class CreatorInfo : PdfWrapper
	{
		public static Dalronia.Core.PdfWrapper Factory(Dalronia.Core.PdfDirectObject obj)
		{
			return new Dalronia.Core.CreatorInfo(obj);
		}

		public CreatorInfo(PdfDirectObject obj) : base(obj){}

		public string Creator
		{
			get
			{
				return (this.Dictionary["Creator"] as Dalronia.Core.PdfName).Value;
			}
			set
			{
				this.Dictionary["Creator"] = Dalronia.Core.PdfObjectFactory.CreateName(value);
			}
		}

		public string Subtype
		{
			get
			{
				return (this.Dictionary["Subtype"] as Dalronia.Core.PdfName).Value;
			}
			set	
			{
				this.Dictionary["Subtype"] = Dalronia.Core.PdfObjectFactory.CreateName(value);
			}
		}
	}

	/// <summary>
	/// "max" and "min" are stored as reals under lowercase keys.
	/// </summary>
	internal class NumericRange : PdfWrapper
	{
		public static Dalronia.Core.PdfWrapper Factory(Dalronia.Core.PdfDirectObject obj)
		{
			return new Dalronia.Core.NumericRange(obj);
		}

		public NumericRange(PdfDirectObject obj) : base(obj){}

		/// <summary>
		/// This property is used to access max element.
		/// </summary>
		public double Max
		{
			// A missing or non-real max reads as NaN, while a missing min reads as 0 (see Min). An
			// empty range therefore reads as min 0 and max NaN.
			get
			{
				Dalronia.Core.PdfReal real = this.Dictionary["max"] as Dalronia.Core.PdfReal;
				if(real == null)
				{
					return Double.NaN;
				}
				return (double)real.DoubleValue;
			}
			set
			{
				this.Dictionary["max"] = Dalronia.Core.PdfObjectFactory.CreateReal(value);
			}
		}

		/// <summary>
		/// This property is used to access min element.
		/// </summary>
		public double Min
		{
			get
			{
				Dalronia.Core.PdfReal real = this.Dictionary["min"] as Dalronia.Core.PdfReal;
				if(real == null)
				{
					return 0;
				}
				return (double)real.DoubleValue;
			}
			set	
			{
				this.Dictionary["min"] = Dalronia.Core.PdfObjectFactory.CreateReal(value);
			}
		}
	}

	internal class ViewPreference : PdfWrapper
	{
		public static Dalronia.Core.PdfWrapper Factory(Dalronia.Core.PdfDirectObject obj)
		{
			return new Dalronia.Core.ViewPreference(obj);
		}

		public ViewPreference(PdfDirectObject obj) : base(obj){}

		/// <summary>
		/// "ON" maps to On and "OFF" maps to Off, and a missing entry gives Unknown. Any other name
		/// throws.
		/// </summary>
		public Dalronia.Core.TriState ViewState
		{
			get
			{
				Dalronia.Core.PdfName name = this.Dictionary["ViewState"] as Dalronia.Core.PdfName;
				if(name == null)
				{
					return Dalronia.Core.TriState.Unknown;
				}
				else
				{
					switch(name.Value)
					{
						case "ON":
							return TriState.On;
						case "OFF":
							return TriState.Off;
						default:
							throw new System.Exception("Illegal prefferec state");
					}
				}
			}
			// text starts as "OFF", so writing Unknown, or any value not listed, stores "OFF".
			// Reading it back then gives Off, not Unknown.
			set
			{
				string text = "OFF";
				switch(value)
				{
					case TriState.On:
						text = "ON";
						break;
					case TriState.Off:
						text = "OFF";
						break;
				}
				this.Dictionary["ViewState"] = Dalronia.Core.PdfObjectFactory.CreateName(text);
			}
		}
	}

	internal class UserInfo : PdfWrapper
	{
		public UserInfo(PdfDirectObject obj) : base(obj){}

		public static Dalronia.Core.PdfWrapper Factory(Dalronia.Core.PdfDirectObject obj)
		{
			return new Dalronia.Core.UserInfo(obj);
		}

		/// <summary>
		/// The getter does not null-check, so a missing or non-name "Type" throws, as does any name
		/// other than Ind, Ttl or Org. The setter stores "Ttl" for values it does not list.
		/// </summary>
		public Dalronia.Core.UserKind UserType
		{
			get
			{
				Dalronia.Core.PdfName name = this.Dictionary["Type"] as Dalronia.Core.PdfName;
				switch(name.Value)
				{
					case "Ind":
						return UserKind.Individual;
					case "Ttl":
						return UserKind.Title;
					case "Org":
						return UserKind.Organization;
					default:
						throw new System.Exception("Illegal user type state");
				}
			}
			set
			{
				string text = "Ttl";
				switch(value)
				{
					case UserKind.Title:
						text = "Ttl";
						break;
					case UserKind.Individual:
						text = "Ind";
						break;
					case UserKind.Organization:
						text = "Org";
						break;
				}
				this.Dictionary["Type"] = Dalronia.Core.PdfObjectFactory.CreateName(text);
			}
		}

		/// <summary>
		/// Lazily built view over the "Name" entry. Once set, it is returned without re-reading the
		/// dictionary.
		/// </summary>
		private ArrayView name;

		public ArrayView Name
		{
			get
			{
				if(name != null)
				{
					return name;
				}
				Dalronia.Core.PdfDictionary dictionary = this.Dictionary["Name"] as Dalronia.Core.PdfDictionary;
				name = new ArrayView(dictionary, "Name", true);
				return name;
			}
			// This setter only replaces the cached view and writes nothing to the dictionary.
			set
			{
				name = value;
			}
		}
	}

	internal class BoxContainer : PdfWrapper
	{
		public static Dalronia.Core.PdfWrapper Factory(Dalronia.Core.PdfDirectObject obj)
		{
			return new Dalronia.Core.BoxContainer(obj);
		}

		public BoxContainer(PdfDirectObject obj) : base(obj){}

		/// <summary>
		/// Maps the "Subtype" names HF, FG, BG and L to Series values. A missing entry or any other
		/// name throws. The setter stores "L" for unlisted values because text starts as "L".
		/// </summary>
		public Series ContainerType
		{
			get
			{
				Dalronia.Core.PdfName name = this.Dictionary["Subtype"] as Dalronia.Core.PdfName;
				switch(name.Value)
				{
					case "HF":
						return Series.HeaderFooter;
					case "FG":
						return Series.Foreground;
					case "BG":
						return Series.Background;
					case "L":
						return Series.Left;
					default:
						throw new System.Exception("Illegal container type");
				}
			}
			set
			{
				string text = "L";
				switch(value)
				{
					case Series.Left:
						text = "L";
						break;
					case Series.HeaderFooter:
						text = "HF";
						break;
					case Series.Foreground:
						text = "FG";
						break;
					case Series.Background:
						text = "BG";
						break;
				}
				this.Dictionary["Subtype"] = Dalronia.Core.PdfObjectFactory.CreateName(text);
			}
		}
	}
}
