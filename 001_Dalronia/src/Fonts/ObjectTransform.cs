/*
 * Converts one value into the form a TransformKind asks for and stores the result in a dictionary
 * under the given key. A null value leaves the dictionary untouched. Each case casts the value to
 * the class that kind expects, so a value of another class ends in a null reference when its
 * member is read.
 */
namespace Dalronia.Fonts {

using Dalronia.Core;

internal class ObjectTransform {
  public static void ApplyTransform(DictionaryValue dict, string key, CffValue obj, TransformKind type) {

    if (obj == null) {
      return;
    }

    CffValue result = null;

    switch (type) {
      case TransformKind.String:
        result = new StringValue((obj as StringValue).Value);
        break;
      // Literal builds the same NameValue as Name, and Number builds the same RealValue as Real.
      case TransformKind.Name:
        result = new NameValue((obj as StringValue).Value);
        break;
      case TransformKind.Literal:
        result = new NameValue((obj as StringValue).Value);
        break;
      case TransformKind.Real:
        result = new RealValue((obj as NumericBase).AsDouble);
        break;
      case TransformKind.Number:
        result = new RealValue((obj as NumericBase).AsDouble);
        break;
      case TransformKind.Boolean:
        result = new BooleanValue((obj as BooleanValue).Value);
        break;
      // An array is cloned as a whole; any other value is cloned into a new one-element array.
      case TransformKind.Required:
        ArrayValue array = obj as ArrayValue;
        if (array != null) {
          result = array.Clone();
        } else {
          result = new ArrayValue();
          (result as ArrayValue).Add(obj.Clone());
        }
        break;
      // Turns a list of integers into running totals, e.g. [3, 2, 5] becomes [3, 5, 10]; a
      // non-array returns without touching the dictionary.
      case TransformKind.Optional:
        ArrayValue l = (obj as ArrayValue);
        if (l != null) {
          ArrayValue sums = new ArrayValue();
          int c = l.Count;
          if(c > 0) {
            sums.Add(new IntegerValue(((IntegerValue)(l[0])).AsInt));
          }
          for (int i = 0; i < c - 1; i++) {
            sums.Add(new IntegerValue(((IntegerValue)(l[i + 1])).AsInt + ((IntegerValue)(sums[i])).AsInt));
          }
          result = sums;
        } else {
          return;
        }
        break;
    }

    // A kind that no case handles stores null under the key.
    dict[key] = result;
  }
  
}
}
