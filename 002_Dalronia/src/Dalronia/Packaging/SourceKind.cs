namespace Dalronia.Packaging
{
	/// <summary>
	/// Specifies the type of X axis of a correlation graph.
	/// </summary>
	internal enum SourceKind
	{
		/// <summary>
		/// No graph (no correlation provides). In this case the chart does not printed.
		/// </summary>
		None,
		/// <summary>
		/// Date type graph (may be logarithmic).
		/// </summary>
		Date,
		/// <summary>
		/// Numeric type graph (may be logarithmic).
		/// </summary>
		Numeric,
		/// <summary>
		/// A package opened without a kind (OpcPackage.Open without one).
		/// </summary>
		Default
	}
}
