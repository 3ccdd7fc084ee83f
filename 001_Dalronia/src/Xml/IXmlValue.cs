/*
 * Declares a value that reports its kind as an integer Type.
 */
using System;
namespace Dalronia.XML {
    interface IXmlValue {
        int Type { get; }
    }

}
