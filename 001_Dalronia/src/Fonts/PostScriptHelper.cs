/*
 * Helpers for building font dictionaries: mapping a glyph name to a string index, storing any
 * value as an array, and turning running totals back into differences.
 */
namespace Dalronia.Fonts {

using Dalronia.Core;

internal class PostScriptHelper {
  /// <summary>
  /// Standard names take indices 0 to 390 and custom strings start at 391; loops don't break, so
  /// the last match wins.
  /// </summary>
  public static int GetNameIndex(string name, GlyphPathBuffer strings) {
    int index = 0;
    for(int i=0; i < 391; i++) {
      if (name == StandardStrings.Names[i]) {
        index = i;
      }
    }

    if(0 == index) {
      for(int i=0; i < strings.Count; i++) {
        if((strings[i] as string) == name) {
          index = i + 391;
        }
      }
    }
    
    // An unknown name is appended, so with 2 custom strings it gets 390 + 3 = 393.
    if(0 == index) {
      strings.Push(name);
      index = 390 + strings.Count;
    }
    return index;
  }

  public static void PutDictionaryEntry(DictionaryValue dict, string key, CffValue obj) {
    if(obj.Type ==  CffValueType.Array) {
      dict[key] = obj;
    } else {
      ArrayValue array = new ArrayValue();
      array.Add(obj);
      dict[key] = array;
    }
  }

  /// <summary>
  /// Reverses running totals, e.g. [3, 5, 10] becomes [3, 2, 5].
  /// </summary>
  public static ArrayValue ToDifferences(ArrayValue array) {
    ArrayValue l = new ArrayValue();
    int c = array.Count;
    int v = 0;
    for(int i=0; i < c; i++) {
      l.Add(new IntegerValue(((NumericBase)array[i]).AsInt-v));
      v = ((NumericBase)array[i]).AsInt;
    }
    return l;
  }

}
}
