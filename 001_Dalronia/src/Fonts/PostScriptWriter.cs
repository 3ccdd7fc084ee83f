/*
 * Writes font values as PostScript text tokens to a stream, each token followed by a space.
 * WriteObject picks a writer from the value's Type, and arrays and dictionaries call back into it
 * for their elements, so nesting is written recursively. Text is turned into bytes with
 * CodecUtils.GetBytes and written using the string length as byte count, so it assumes one byte
 * per character.
 */
namespace Dalronia.Fonts {

using Dalronia.Core;
using System;
using System.Collections;
using System.IO;

internal class PostScriptWriter {

  private Stream output;

  public PostScriptWriter(Stream stream) {
    output = stream;
  }
  
  /// <summary>
  /// Slices of buf give "{ ", "[ ", "} " and "] ": indirect arrays are written in braces, others in
  /// square brackets.
  /// </summary>
  public void WriteArray(ArrayValue array) {
    byte[] buf = CodecUtils.GetBytes("{ [ } ] ");
    if(array.Indirect) {
      output.Write(buf, 0, 2);
    } else {
      output.Write(buf, 2, 2);
    }

    for(int i=0; i < array.Count; i++) {
      WriteObject(array[i]);
    }

    if(array.Indirect) {
      output.Write(buf, 4, 2);
    } else {
      output.Write(buf, 6, 2);
    }
  }

  /// <summary>
  /// With a header, the entry count and "dict dup begin" open the dictionary. Each key must be a
  /// NameValue and is written with a slash but, unlike WriteName, without removing delimiter
  /// characters.
  /// </summary>
  public void WriteDictionary(DictionaryValue dict, bool withHeader) {

    string s;

    if (withHeader) {
      WriteInteger(dict.Count);
      s = "dict dup begin\r\n";
      output.Write(CodecUtils.GetBytes(s), 0, s.Length);
    }

    byte[] buf = CodecUtils.GetBytes(" def\r\n");
    IEnumerator i = dict.Keys.GetEnumerator();
    while( i.MoveNext() ) {
      s = "/" + (i.Current as NameValue).Value + " ";
      output.Write(CodecUtils.GetBytes(s), 0, s.Length);
      WriteObject(dict[(i.Current as NameValue)]);
      output.Write(buf, 0, 5);
    }

    if (withHeader) {
      output.Write(CodecUtils.GetBytes(" end\r\n"), 0, 5);
    }
  }

  /// <summary>
  /// The buffer covers the worst case of every character escaped plus the parentheses and the
  /// trailing space, e.g. "a(b" is written as "(a\(b) ".
  /// </summary>
  public void WriteString(string value) {
    int c = value.Length;
    byte[] buf = new byte[c*2+3];
    buf[0] = (byte)'(';
    int j=1;
    for (int i = 0; i < c; i++) {
      if(value[i] == '(' || value[i] == ')' || value[i] == '\\') {
        // Parentheses and backslashes are escaped with a backslash so they are read literally; each
        // character is written as one byte.
        buf[j++] = (byte)'\\';
      }
      buf[j++] = (byte)(value[i]);
    }
    buf[j++] = (byte)')';
    buf[j++] = (byte)' ';
    output.Write(buf, 0, j);
  }

  public void WriteInteger(int value) {
    byte[] buf = CodecUtils.GetBytes(value.ToString());
    output.Write(buf, 0, buf.Length);
    output.WriteByte((byte)' ');
  }

  public void WriteName(NameValue name) {
    
    string s = name.Value;

    // PostScript delimiter characters are removed so the name stays one token, e.g. literal "A/B"
    // is written as "/AB ".
    char[] schar = " ()<>[]{}/%".ToCharArray();
    int p;
    while ((p = s.IndexOfAny(schar)) != -1) {
      s = s.Remove(p,1);
    }

    if(name.Literal) {
      s = "/" + s + " ";
    } else {
      s += " ";
    }
    output.Write(CodecUtils.GetBytes(s),0, s.Length);
  }
  
  /// <summary>
  /// The comma is replaced because a culture whose decimal separator is a comma would write "2,5";
  /// this gives "2.5".
  /// </summary>
  public void WriteRealValue(double value) {
    string s = value.ToString() + " ";
    s = s.Replace(",", ".");
    output.Write(CodecUtils.GetBytes(s), 0, s.Length);
  }

  public void WriteBoolean(bool value) {
    if(value) {
      output.Write(
        new byte[] {(byte)'t',(byte)'r',(byte)'u',(byte)'e',(byte)' '}
      , 0, 5);
    } else {
      output.Write(
        new byte[] {(byte)'f',(byte)'a',(byte)'l',(byte)'s',(byte)'e',(byte)' '}
      , 0, 6);
    }
  }
  
  public void WriteObject(CffValue obj) {

    switch(obj.Type) {
      case CffValueType.Array:
        WriteArray((obj as ArrayValue));
        break;
      case CffValueType.Dictionary:
        WriteDictionary((obj as DictionaryValue), true);
        break;
      case CffValueType.String:
        WriteString((obj as StringValue).Value);
        break;
      // Numeric values are assumed to be IntegerValue; kinds with no case write nothing.
      case CffValueType.Numeric:
        {
          WriteInteger((obj as IntegerValue).AsInt);
        }
        break;
      case CffValueType.Real:
        WriteRealValue((obj as RealValue).AsDouble);
        break;
      case CffValueType.Name:
        WriteName((obj as NameValue));
        break;
      case CffValueType.Boolean:
        WriteBoolean((obj as BooleanValue).Value);
        break;
    }
  }

  /// <summary>
  /// Each byte becomes two uppercase hex digits, e.g. 0xAF gives "AF", and a line feed follows
  /// every 32 input bytes. The buffer is sized exactly: 64 bytes give 128 digits and 2 line feeds.
  /// </summary>
  public void WriteHex(byte[] data, int length) {
    byte[] bt = new byte[length * 2 + length / 32];
    int i = 0;
    for (int mn = 0; mn < length; mn++) {
      if (data[mn] / 16 < 10) {
        bt[i++] = (byte)(((int)'0')+(data[mn] / 16));
      } else {
        bt[i++] = (byte)(((int)'A') + (data[mn] / 16) - 10);
      }

      if (data[mn] % 16 < 10) {
        bt[i++] = (byte)(((int)'0') + (data[mn] % 16));
      } else {
        bt[i++] = (byte)(((int)'A') + (data[mn] % 16) - 10);
      }
      if ((mn+1) % 32 == 0) {
        bt[i++] = (byte)0xA;
      }
    }
    output.Write(bt, 0, i);
  }
}
}
