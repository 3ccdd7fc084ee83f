using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Ui.Controls {
    internal partial class GroupTreeView : System.Windows.Forms.Control
    {
        #region Events

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged01;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged02;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged03;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged04;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged05;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged06;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged07;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged08;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged09;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged10;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged11;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged12;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged13;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged14;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged15;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged16;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged17;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged18;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged19;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged20;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged21;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged22;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged23;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged24;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged25;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged26;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged27;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged28;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged29;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged30;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged31;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged32;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged33;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged34;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged35;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged36;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged37;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged38;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged39;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged40;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged41;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged42;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged43;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged44;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged45;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged46;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged47;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged48;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged49;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged50;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged51;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged52;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged53;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged54;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged55;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged56;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged57;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged58;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged59;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged60;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged61;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged62;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged63;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged64;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged65;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged66;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged67;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged68;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged69;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged70;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged71;

        [Category("Property Changed")]
        public event System.EventHandler PropertyChanged72;

        [Category("Nodes")]
        public event System.Windows.Forms.DragEventHandler NodeDrag;

        #endregion
    }
}
