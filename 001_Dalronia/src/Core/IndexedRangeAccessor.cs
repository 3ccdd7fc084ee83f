/*
 * Adds a private indexer that reads or writes a run of consecutive flat positions through the base
 * class's reflected indexer methods. The run starts at the position the leading indices map to.
 */
namespace Dalronia.Core {
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Runtime.CompilerServices;
	using System.Security.Cryptography;
	using System.Xml.XPath;
	using System.Xml.Schema;
	using System.Data.Common;
	using System.Data.OleDb; 
	using System.Data.SqlClient;
	using System.EnterpriseServices;


	internal class IndexedRangeAccessor:IndexedAccessor {
		public IndexedRangeAccessor(object source, int baseOffset, params int[] dims):base(source,baseOffset,dims) {}

		private int[] this[params int[] idx] {
			get {
				// The run's length is the last dimension's size and the final element of idx is
				// ignored. At least two indices are needed, since ComputeIndex cannot take an
				// empty array. Each item read is cast to int.
				int[] ret = new int[indices[indices.Length-1]];
				int[] outerIndex = new int[idx.Length-1];
				int i;
				for(i=0;i<idx.Length-1;i++)
					outerIndex[i]=idx[i];
				int G = ComputeIndex(outerIndex);
				for(i=0;i<ret.Length;i++)
					ret[i] = (int)readMethod.Invoke(target,new object[]{G+i});
				return ret;
			}
			set {
				int[] outerIndex = new int[idx.Length-1];
				int i;
				for(i=0;i<idx.Length-1;i++)
					outerIndex[i]=idx[i];
				int G = ComputeIndex(outerIndex);
				// Writes as many items as value holds, whatever the dimension sizes.
				for(i=0;i<value.Length;i++)
					writeMethod.Invoke(target,new object[]{G+i,value[i]});
			}
		}
	}
}
