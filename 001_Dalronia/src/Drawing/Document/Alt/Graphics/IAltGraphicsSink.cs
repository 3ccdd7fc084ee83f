/*
 * Declares a disposable Alt XML graphics sink that processes a ResourceVisitor and writes an
 * ArrayList of items.
 */
using System;
using System.Collections;
using Dalronia.Drawing.Document.AltXml;

namespace Dalronia.Drawing.Document.AltXml.Graphics {

    internal interface IAltGraphicsSink : IDisposable {
        void Process(ResourceVisitor visitor);
        void WriteAll(ArrayList items);
    }
}
