namespace Dalronia.Drawing.Document.XPS {
  /// <summary>
  /// Identifies an image resource by the image and the size it is drawn at.
  /// </summary>
  internal struct ImageKey {
    public System.Drawing.Image Image;
    public double Width;
    public double Height;

    /// <summary>
    /// Equal keys need the same image and exactly the same width and height. Any difference in size
    /// gives a separate image part.
    /// </summary>
    public override int GetHashCode() {
      return Width.GetHashCode() ^ Height.GetHashCode() ^ this.Image.GetHashCode();
    }

    public override bool Equals( object obj ) {
      if ( obj != null && obj is ImageKey ) {
        ImageKey other = (ImageKey)obj;
        return Width == other.Width && Height == other.Height && this.Image.Equals( other.Image );
      }
      return false;
    }
  }
}
