/*
 * Replays a tokenized font program into a PostScript interpreter: Replay pulls tokens from the
 * stream through an AfmReader and turns each one into a push or a name execution on the
 * interpreter. Both constructors give the interpreter the same stream that Replay later tokenizes.
 * Settings and Formatting pass the interpreter's operand and dictionary buffers through, so a
 * caller can set or read them before or after Replay.
 */
using System;
using System.IO;

namespace Dalronia.Fonts
{
  internal class JsonTokenReplayer
  {
    private Programs.PostScriptInterpreter interpreter;
    private Stream input;

    public JsonTokenReplayer(DictionaryValue dictionary, string path)
    {
      input = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
      interpreter = new Programs.PostScriptInterpreter(dictionary, input);
    }
    
    public JsonTokenReplayer(DictionaryValue dictionary, Stream stream)
    {
      input = stream;
      interpreter = new Programs.PostScriptInterpreter(dictionary, stream);
    }
    
    public Dalronia.Core.GlyphPathBuffer Settings
    {
      get
      {
        return interpreter.Operands;
      }
      set
      {
        interpreter.Operands = value;
      }
    }
    
    public Dalronia.Core.GlyphPathBuffer Formatting
    {
      get
      {
        return interpreter.Dictionaries;
      }
      set
      {
        interpreter.Dictionaries = value;
      }
    }
    
    public void Replay()
    {
      Dalronia.Core.AfmReader reader = new Dalronia.Core.AfmReader(input);
      // Rewinds to the start before tokenizing, so the stream must be seekable; setting Position
      // on a non-seekable stream throws NotSupportedException.
      input.Position = 0;
      Dalronia.Core.AfmReader.AfmToken token;
      object value = new object();
      while ((token = reader.NextToken(ref value)) != Dalronia.Core.AfmReader.AfmToken.EndOfFile)
      {
        Dalronia.Core.AfmReader.AfmToken current = token;
        switch (current)
        {
        case Dalronia.Core.AfmReader.AfmToken.Integer:
          // The reader boxes integers as long, so unboxing needs the exact long type; the int cast
          // then drops the high bits of values outside the int range.
          interpreter.PushInt((int)(long)value);
          break;
        case Dalronia.Core.AfmReader.AfmToken.Name:
          interpreter.PushName((string)value);
          break;
        case Dalronia.Core.AfmReader.AfmToken.Keyword:
          string keyword;
          // true, false and null are pushed as literal values; continue moves to the next token
          // just as break would.
          if ((keyword = (string)value) != null)
          {
            if (keyword == "true")
            {
              interpreter.PushBool(true);
              continue;
            }
            if (keyword == "false")
            {
              interpreter.PushBool(false);
              continue;
            }
            if (keyword == "null")
            {
              interpreter.PushNull();
              continue;
            }
          }
          // Any other keyword, including a null one, is run as an interpreter name.
          interpreter.ExecuteName((string)value);
          break;
        case Dalronia.Core.AfmReader.AfmToken.ArrayStart:
          // Brackets and braces are executed as names, which leaves array and procedure building
          // to the interpreter.
          interpreter.ExecuteName("[");
          break;
        case Dalronia.Core.AfmReader.AfmToken.ArrayEnd:
          interpreter.ExecuteName("]");
          break;
        case Dalronia.Core.AfmReader.AfmToken.ProcStart:
          interpreter.ExecuteName("{");
          break;
        case Dalronia.Core.AfmReader.AfmToken.ProcEnd:
          interpreter.ExecuteName("}");
          break;
        case Dalronia.Core.AfmReader.AfmToken.Real:
          interpreter.PushReal((double)value);
          break;
        case Dalronia.Core.AfmReader.AfmToken.String:
        case Dalronia.Core.AfmReader.AfmToken.HexString:
          interpreter.PushString((string)value);
          break;
        // A token type with no case here throws FontErrorException, while Comment tokens are
        // skipped.
        default:
          throw new FontErrorException("Unknown Type");
        case Dalronia.Core.AfmReader.AfmToken.Comment:
          break;
        }
      }
    }
  }
}
