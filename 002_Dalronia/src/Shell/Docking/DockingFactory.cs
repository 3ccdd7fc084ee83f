/*
 * Builds the docking objects through one virtual method per type. Each method constructs its
 * return type, passing its arguments in the same order, so a subclass can override one to return a
 * derived or differently set up object. The class has no fields, so calls share no state, can come
 * in any order, and each call returns a new instance.
 */
using System;
using System.Windows.Forms;

namespace Shell.Docking {
  /// <summary>
  /// This class creates the objects that the docking host uses.  Inherit from it to change
  /// what type of objects the docking host uses.
  /// </summary>
  internal class DockingFactory {
    /// <summary>
    /// Create a DockContainer object.
    /// </summary>
    public virtual DockContainer CreateContainer(DockHost host, DockArea area, DockOptions options) {
      return new DockContainer(host, area, options);
    }

    /// <summary>
    /// Create a DockPane object.
    /// </summary>
    public virtual DockPane CreatePane(DockHost host, State state, Crownwood.DotNetMagic.Painting.VisualStyle style, Crownwood.DotNetMagic.Painting.TabOrientation orientation, bool flag) {
      return new DockPane(host, state, style, orientation, flag);
    }

    /// <summary>
    /// Create an AutoHideTab object.
    /// </summary>
    public virtual AutoHideTab CreateAutoHideTab(DockHost host, Crownwood.DotNetMagic.Painting.VisualStyle style) {
      return new AutoHideTab(host, style);
    }

    /// <summary>
    /// The three event handlers reach the constructor in the order given, so an override that wraps
    /// them must keep that order; the overlay, tab strip and split pane methods below follow the
    /// same pattern.
    /// </summary>
    public virtual DockCaption CreateCaption(DockHost host, DockEvents events, System.EventHandler firstHandler, System.EventHandler secondHandler, System.EventHandler thirdHandler, DockOptions options) {
      return new DockCaption(host, events, firstHandler, secondHandler, thirdHandler, options);
    }

    public virtual DockOverlay CreateOverlay(DockHost host, DockEvents events, System.EventHandler firstHandler, System.EventHandler secondHandler, System.EventHandler thirdHandler, DockOptions options) {
      return new DockOverlay(host, events, firstHandler, secondHandler, thirdHandler, options);
    }

    /// <summary>
    /// Although the method is named for a tab strip, it returns a DockCaptionBar, the same type
    /// that CreateTabStripRenderer takes as its owner.
    /// </summary>
    public virtual DockCaptionBar CreateTabStrip(DockHost host, DockEvents events, System.EventHandler firstHandler, System.EventHandler secondHandler, System.EventHandler thirdHandler, DockOptions options) {
      return new DockCaptionBar(host, events, firstHandler, secondHandler, thirdHandler, options);
    }

    public virtual DockSplitPane CreateSplitPane(DockHost host, DockEvents events, System.EventHandler firstHandler, System.EventHandler secondHandler, System.EventHandler thirdHandler, DockOptions options) {
      return new DockSplitPane(host, events, firstHandler, secondHandler, thirdHandler, options);
    }

    /// <summary>
    /// The renderer methods take only the owning object, which goes straight to the renderer's
    /// constructor.
    /// </summary>
    public virtual SplitPaneRenderer CreateSplitPaneRenderer(DockSplitPane owner) {
      return new SplitPaneRenderer(owner);
    }

    public virtual TabStripRenderer CreateTabStripRenderer(DockCaptionBar owner) {
      return new TabStripRenderer(owner);
    }

    public virtual OverlayRenderer CreateOverlayRenderer(DockOverlay owner) {
      return new OverlayRenderer(owner);
    }

    public virtual DockZone CreateZone(DockHost host, System.Windows.Forms.DockStyle dockStyle) {
      return new DockZone(host, dockStyle);
    }

    /// <summary>
    /// Placement is nested in DockZone; the host, zone and direction are passed to it unchanged.
    /// </summary>
    public virtual DockZone.Placement CreateZonePlacement(DockHost host, DockZone zone, Crownwood.DotNetMagic.Painting.Direction direction) {
      return new DockZone.Placement(host, zone, direction);
    }

    /// <summary>
    /// Unlike the other methods, this one takes no host, only the visual style and the flag.
    /// </summary>
    public virtual AutoHideStrip CreateAutoHideStrip(Crownwood.DotNetMagic.Painting.VisualStyle style, bool flag) {
      return new AutoHideStrip(style, flag);
    }
  }
}
