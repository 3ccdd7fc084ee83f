/*
 * Base class for drawable elements that stores separate print and on-screen visibility flags, an
 * optional parent visibility rule and a dispose-once guard; Render draws nothing here.
 */
namespace Dalronia.Drawing.Document.Rendering
{
  internal class ElementBase : System.IDisposable
  {
    protected Content.IVisibilityRule ParentFilter;
    protected bool PrintFlag;
    protected bool ShowFlag;
    protected bool Disposed;

    public bool Print
    {
      get => this.PrintFlag;
      set => this.PrintFlag = value;
    }

    public bool Show
    {
      get => this.ShowFlag;
      set => this.ShowFlag = value;
    }

    public bool Visible(VisibilityOptions options)
    {
      // Print2 selects which flag applies; a null parent filter counts as visible, otherwise the
      // parent's rule must also pass.
      return (options.Print2 ? this.PrintFlag : this.ShowFlag) && (this.ParentFilter == null || this.ParentFilter.Visible(options));
    }

    public virtual void Render(
      System.Drawing.Graphics graphics,
      System.Collections.Stack stack,
      AffineMatrix matrix,
      VisibilityOptions options)
    {
    }

    public void Dispose()
    {
      this.Dispose(true);
      System.GC.SuppressFinalize((object) this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Repeated calls return early, so disposal runs once.
      if (this.Disposed)
        return;
      this.Disposed = true;
    }
  }
}
