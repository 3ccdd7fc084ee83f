/*
 * Gives multi-dimensional access to a flat indexed object through reflection. The constructor
 * finds the get and set methods of the object's "Item" indexer, wrapping arrays first.
 * ComputeIndex folds an index tuple into one flat position, which ReadItem and WriteItem pass to
 * those methods.
 */
namespace Dalronia.Core {
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;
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


internal class IndexedAccessor {
	
	protected object target;
	// offsets for each dimension
	protected int[] indices;
	// initial offset
	protected int offset;

	// method that reads an element
	protected System.Reflection.MethodInfo readMethod;
	// method that writes an element
	protected System.Reflection.MethodInfo writeMethod;

	// creates the accessor
	protected IndexedAccessor(object source, int baseOffset, params int[] dims) {
		offset = baseOffset; indices = dims;
		target = source;
		System.Type T = source.GetType();
		// An array is replaced by an ArrayWrapper, and the wrapper's properties are searched
		// instead.
		if(T.IsArray) {
			source = new ArrayWrapper((System.Array)source);
			target = source;
			T = source.GetType();
		}
		// Only the first property named "Item" is used. If none exists, both methods stay null and
		// later reads or writes throw NullReferenceException.
		foreach(System.Reflection.PropertyInfo PI in T.GetProperties()) {
			if(PI.Name == "Item") {
				readMethod = PI.GetGetMethod();
				writeMethod = PI.GetSetMethod();
				return;
			}
		}
	}

	/// <summary>
	/// The first index varies fastest and indices[i] is the size of dimension i, so the last
	/// dimension's size is never used. Example: dims {3,4}, idx {2,1} and offset 0 give 1*3+2 = 5.
	/// An empty idx throws.
	/// </summary>
	protected int ComputeIndex(params int[] idx) {
		int Offset = idx[idx.Length-1];
		for(int i=idx.Length-2;i>=0;i--) {
			Offset*=indices[i];
			Offset+=idx[i];
		}
		Offset+=offset;
		return Offset;
	}

	protected object ReadItem(params int[] idx) {
		// The flat position is passed as the single index argument to the reflected getter.
		return readMethod.Invoke(target,new object[]{ComputeIndex(idx)});
	}
	
	protected void WriteItem(object value, params int[] idx) {
		writeMethod.Invoke(target,new object[]{ComputeIndex(idx),value});
	}
}
}
