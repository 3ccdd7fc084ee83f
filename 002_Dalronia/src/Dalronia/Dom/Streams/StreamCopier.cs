/*
 * Copies one stream into another in 4096-byte chunks until Read returns 0, leaving both streams
 * open.
 */
using System.IO;
using Dalronia.IO;
using Dalronia.Xml;

namespace Dalronia.Dom.Streams
{
	public class StreamCopier
	{
		public static void CopyStream( Stream source,  Stream destination)
		{
			byte[] buffer = new byte[4096];
			int redn;
			while ((redn = source.Read(buffer, 0, buffer.Length)) > 0)
				destination.Write(buffer, 0, redn);
		}
	}
}
