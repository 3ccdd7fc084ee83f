/*
 * Declares the public events that NodeTreeControl offers to subscribers: seventy-two numbered
 * PropertyChanged events of the plain EventHandler type and one NodeDrag event of DragEventHandler
 * type. These declarations carry no raising logic. Every event has a Category attribute, so the
 * Windows Forms designer groups the seventy-two under "Property Changed" and NodeDrag under
 * "Nodes" in the events view of its property grid.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.XPath;
namespace Ui.Controls
{
	public partial class NodeTreeControl : Control
	{
		#region Events Declaration
		/// <summary>
		/// Each event here is field-like, so its backing delegate stays null until a handler is
		/// attached with +=. Code that raises one must check for null, for example with
		/// PropertyChanged01?.Invoke(this, EventArgs.Empty), or it throws when nobody has
		/// subscribed.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged01;
		/// <summary>
		/// The events differ only by their two-digit suffix, and each name has its own delegate. A
		/// handler attached to PropertyChanged02 sees nothing raised through PropertyChanged01.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged02;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged03;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged04;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged05;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged06;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged07;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged08;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged09;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged10;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged11;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged12;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged13;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged14;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged15;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged16;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged17;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged18;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged19;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged20;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged21;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged22;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged23;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged24;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged25;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged26;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged27;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged28;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged29;
		/// <summary>
		/// Renaming or removing any event in this numbered run breaks every caller that wires a
		/// handler to it, because subscriptions refer to the event by name and stop compiling once
		/// the name is gone.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged30;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged31;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged32;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged33;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged34;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged35;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged36;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged37;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged38;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged39;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged40;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged41;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged42;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged43;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged44;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged45;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged46;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged47;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged48;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged49;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged50;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged51;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged52;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged53;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged54;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged55;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged56;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged57;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged58;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged59;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged60;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged61;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged62;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged63;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged64;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged65;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged66;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged67;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged68;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged69;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged70;
		[Category("Property Changed")]
		public event EventHandler PropertyChanged71;
		/// <summary>
		/// PropertyChanged72 closes the numbered run. EventHandler passes only the sender and an
		/// EventArgs, so a handler can tell what changed only from which event fired, not from its
		/// arguments.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler PropertyChanged72;
		/// <summary>
		/// NodeDrag uses DragEventHandler, whose DragEventArgs carries the drag data, key state,
		/// pointer position and allowed effects, plus an Effect property that handlers may set.
		/// When several handlers are attached, they all share one args object, so each sees the
		/// Effect left by the handler before it.
		/// </summary>
		[Category("Nodes")]
		public event DragEventHandler NodeDrag;
		#endregion
	}
}
