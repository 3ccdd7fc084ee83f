/*
 * A dictionary from CFF operators to their lists of numeric operands.
 */
using System.Collections.Generic;

namespace Dalronia.Fonts {
	class NumericTableMap : Dictionary<CffTables.CffOperator, List<double>> { }
}
