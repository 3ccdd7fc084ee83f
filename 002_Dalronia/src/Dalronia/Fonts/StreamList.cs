/*
 * A list of streams that adds nothing to List<Stream>.
 */
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts {
  internal class StreamList : List<Stream> {
  }
}
