/*
 * Immutable pairing of a flow tag with its content source; ToString prints both in the form
 * Flow:'tag'; region.
 */
using System;
using Dalronia.Publisher;
namespace Dalronia.Formatting.Contents
{
    internal class FlowMarker
    {
        private readonly Tag flowTag;
        private readonly ContentSource region;

        public FlowMarker(Tag flowTag, ContentSource region)
        {
            this.flowTag = flowTag;
            this.region = region;
        }

        public Tag FlowTag
        {
            get { return flowTag; }
        }

        public ContentSource Region
        {
            get { return region; }
        }

        public override String ToString()
        {
            return String.Format("Flow:'{0}'; {1}", flowTag, region);
        }
    }
}
