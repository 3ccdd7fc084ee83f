/*
 * Declares a dual COM interface, fixed by its GUID, that creates configs, sources and
 * destinations. It appends a source to a destination and adds one as background over a page range.
 * It also gives licence information and initializes with a serial key.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalronia.Publisher.Publisher.COM
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("10F2FB0B-9B8F-4e4b-8428-66A0FB057D5A")]
    public interface IAPCOM
    {
        APConfig CreateConfig(string configPath);
        APDestination CreateDestination(string path, APDestinationFormat outputFormat, APConfig config);
        APLog AddBackground(APSource source, APDestination destination, int fromPage, int toPage, bool useOnlyFirstPage, double level);
        APLog Append(APSource source, APDestination destination);
        string GetLicenceInfo();
        void Init(string serialKey);
        APSource CreateSource(string uri, APSourceFormat inputFormat);
    }
}
