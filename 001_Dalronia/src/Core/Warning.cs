using System;

namespace Dalronia.Core {
	/// <summary>
	/// Represents generalized warning.
	/// </summary>
	internal class Warning : FormatWarning {
		#region Fields

		/// <summary>Message.</summary>
		protected string MessageText;
		/// <summary>Source.</summary>
		protected object SourceValue;
		/// <summary>HelpLink.</summary>
		protected string LinkUrl;
		/// <summary>Warning level.</summary>
		protected double LevelValue;
        /// <summary>Warning type.</summary>
        protected string TypeName;

		#endregion
		#region Constructors

		/// <summary>Constructs a new <see cref="Warning"/> object.</summary>
		/// <param name="message">Message.</param>
		/// <param name="type">Type.</param>
		/// <param name="source">Source.</param>
		/// <param name="link">Help link.</param>
		/// <param name="level">Warning level.</param>
		public Warning(string message, string type, object source, string link, double level) {
            TypeName = type;
			MessageText = message;
			SourceValue = source;
			LinkUrl = link;
			// The other constructors default the level to 1, well below the tracker's default
			// threshold of 1000.
			LevelValue = level;
		}
		/// <summary>Constructs a new <see cref="Warning"/> object.</summary>
		/// <param name="message">Message.</param>
		/// <param name="type">Type.</param>
		/// <param name="source">Source.</param>
		/// <param name="link">Help link.</param>
		public Warning(string message, string type, object source, string link) : this(message, type, source, link, 1) {
		}
		/// <summary>Constructs a new <see cref="Warning"/> object.</summary>
		/// <param name="message">Message.</param>
		/// <param name="type">Type.</param>
		/// <param name="source">Source.</param>
		public Warning(string message, string type, object source) : this(message, type, source, null, 1) { }
		/// <summary>Constructs a new <see cref="Warning"/> object.</summary>
		/// <param name="message">Message.</param>
		/// <param name="type">Type.</param>
		public Warning(string message, string type) : this(message, type, null, null, 1) { }
		/// <summary>Constructs a new <see cref="Warning"/> object.</summary>
		public Warning() : this("", null, null, null, 1) { }

		#endregion
		#region Methods

		/// <summary>Returns a string containing warning.</summary>
		public override string ToString() {
			// Format is the message, then the source, then the help link in parentheses, each part
			// added only when it is not null.
			string text = Message;
			if (Source != null) {
				text += " " + Source.ToString();
			}
			if (HelpLink != null) {
				text += " ( see " + HelpLink + " )";
			}
			return text;
		}

		#endregion
		#region Properties

		/// <summary>Gets or sets message.</summary>
		public string Message {
			get { return MessageText; }
			set { MessageText = value; }
		}
		/// <summary>Gets or sets source.</summary>
		public object Source {
			get { return SourceValue; }
			set { SourceValue = value; }
		}
		/// <summary>Gets or sets help link.</summary>
		public virtual string HelpLink {
			get { return LinkUrl; }
			set { LinkUrl = value; }
		}
		/// <summary>Gets or sets level.</summary>
		public virtual double Level {
			get { return LevelValue; }
			set { LevelValue = value; }
		}
		/// <summary>Gets or sets type.</summary>
		public string Type {
			get { return TypeName; }
			set { TypeName = value; }
		}

		#endregion
	}
}
