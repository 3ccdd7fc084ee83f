/*
 * Supplies a shared empty sequence of CellLayout. Empty hands out one enumerator instance whose
 * MoveNext returns false and whose Current throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;

#region class EmptyEnumerable

namespace Dalronia.Formatting.Layout
{
public class EmptyEnumerable : IEnumerable<CellLayout>
{
/// <summary>
/// The constructor is protected, so outside code uses Empty or a subclass that overrides
/// GetEnumerator.
/// </summary>
protected EmptyEnumerable() { }

#region IEnumerable

IEnumerator<CellLayout> IEnumerable<CellLayout>.GetEnumerator()
{ return GetEnumerator(); }
System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
{ return GetEnumerator(); }

#endregion
#region Methods

public static readonly EmptyEnumerable Empty = new EmptyEnumerable();

public virtual IEnumerator<CellLayout> GetEnumerator()
{ return EmptyEnumerator.Instance; }

#endregion

#region class EmptyEnumerator
/// <summary>
/// Enumerator for an empty enumerable.
/// </summary>
private sealed class EmptyEnumerator : IEnumerator<CellLayout>, System.Collections.IEnumerator
{

#region Implementation of System.Collections.Generic.IEnumerator<CellLayout>

void IDisposable.Dispose() { }

bool System.Collections.IEnumerator.MoveNext() { return false; }

void System.Collections.IEnumerator.Reset() { }

object System.Collections.IEnumerator.Current
{
get { throw new InvalidOperationException(); }
}

CellLayout IEnumerator<CellLayout>.Current
{
get { throw new InvalidOperationException(); }
}

#endregion

/// <summary>
/// The enumerator holds no state, so one instance is shared by every enumeration; Reset and Dispose
/// do nothing.
/// </summary>
public static readonly EmptyEnumerator Instance = new EmptyEnumerator();
}
#endregion // class EmptyEnumerator
}
}

#endregion
