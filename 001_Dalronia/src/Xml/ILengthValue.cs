/*
 * Converts a value to a length in a given unit or its own.
 */
namespace Dalronia.XML {
    interface ILengthValue : IXmlValue {
        double GetLength(LengthUnit unit, ILengthContext valueToolKit);
        double TryGetLength(out LengthUnit unit, ILengthContext valueToolKit);
    }

}
