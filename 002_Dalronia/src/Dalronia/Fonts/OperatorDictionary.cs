/*
 * Maps each CFF DICT operator to the operands that precede it.
 */
using System.Collections.Generic;

namespace Dalronia.Fonts
{
    class OperatorDictionary : Dictionary<CffOperators.DictOperator, List<double>>
    {
    }
}
