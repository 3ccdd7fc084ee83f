/*
 * Wraps a merge field resolver that may be null: without one, a field lookup returns an empty
 * string, RecordNumber returns -1 and NextRecord returns false.
 */
using Dalronia.Core;
using IMergeFieldResolver = Dalronia.WordML.IMergeFieldResolver;

namespace Dalronia.Xml2PDF
{
	internal class MergeFieldResolver : ConfigTarget
	{
		private IMergeFieldResolver resolver;

		public MergeFieldResolver(IMergeFieldResolver resolver)
		{
			this.resolver = resolver;
		}

		public string ResolveMergeField(string name)
		{
		    if(resolver == null)
		        return "";
			return resolver.ResolveMergeField(name);
		}

		public int RecordNumber()
		{
		    if(resolver == null)
		        return -1;
		    return resolver.RecordNumber();
		}

		public bool NextRecord()
		{
		    if(resolver == null)
		        return false;
		    return resolver.NextRecord();
		}
	}
}
