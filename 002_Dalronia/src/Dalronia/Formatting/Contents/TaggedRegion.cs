using Dalronia.Xml;

namespace Dalronia.Formatting.Contents
{
  /// <summary>
  /// A page region paired with the tag of the flow that fills it (ContentRegions.Entries).
  /// </summary>
  public class TaggedRegion
  {
    private readonly Tag tag;
    private readonly FormatContent region;

    public TaggedRegion(Tag tag, FormatContent region)
    {
      this.tag = tag;
      this.region = region;
    }

    public Tag Tag { get { return tag; } }

    public FormatContent Region { get { return region; } }
  }
}
