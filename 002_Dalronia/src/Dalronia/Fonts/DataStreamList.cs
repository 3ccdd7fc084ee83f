/*
 * Names a list of streams, one per CFF INDEX entry.
 */
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
    class DataStreamList : List<Stream>
    {
    }
}
