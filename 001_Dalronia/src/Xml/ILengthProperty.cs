/*
 * Declares a length made of a numeric value and its unit.
 */
namespace Dalronia.XML {
    interface ILengthProperty : ILengthValue, IXmlValue {

        double Value { get; }
        LengthUnit Unit { get; }
    }

}
