/*
 * Reads the tokens of an Adobe Font Metrics text stream byte by byte, giving callers words,
 * whole-line strings, numbers, booleans and bracketed arrays. Each read first takes the one-byte
 * lookahead left by the previous call, then refills it through SkipWhitespace, so the next token
 * starts at content. The EOF and AtLineEnd flags let callers stop at the end of the stream or of a
 * key's values.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
namespace Dalronia.Fonts
{
internal class AfmReader
{
private Stream stream;
private bool endOfFile;
private bool atLineEnd;
/// <summary>
/// Holds the byte already taken from the stream but not yet consumed, or -1 at end of stream; it is
/// meaningful only while hasPendingChar is true.
/// </summary>
private int pendingChar;
private bool hasPendingChar;
/// <summary>
/// The decimal separator is fixed to a point so parsing does not follow the current culture, e.g.
/// "12.5" reads as 12.5 everywhere.
/// </summary>
private NumberFormatInfo numberFormat = new NumberFormatInfo();
private StringBuilder buffer = new StringBuilder();
public AfmReader( Stream stream )
{
this.stream = stream;
numberFormat.NumberDecimalSeparator = ".";
// Leading whitespace is skipped so the first read begins at a token.
this.SkipWhitespace();
}
private string ReadToken( bool toLineEnd )
{
this.buffer = new StringBuilder();
int c;
if( hasPendingChar )
{
c = this.pendingChar;
this.hasPendingChar = false;
}
else
{
c = this.stream.ReadByte();
}
if( toLineEnd )
{
// A whole-line token stops at CR or LF.
while( c != -1 && c != '\r' && c != '\n' )
{
this.buffer.Append( (char)c );
c = this.stream.ReadByte();
}
}
else
while( c != -1 && c != '\r' && c != '\n' && (c != ' ' && c != '\t') )
{
this.buffer.Append( (char)c );
c = this.stream.ReadByte();
}
// End of file is flagged only when nothing was read, so a last token without a trailing newline is
// still returned normally.
if( c == -1 && this.buffer.Length == 0 )
{
this.endOfFile = true;
}
// The byte that stopped the token is kept as lookahead instead of being lost, then the whitespace
// after it is skipped.
this.pendingChar = c;
this.hasPendingChar = true;
this.SkipWhitespace();
return this.buffer.ToString();
}
private void SkipWhitespace()
{
int c;
this.atLineEnd = false;
if( hasPendingChar )
{
c = pendingChar;
this.hasPendingChar = false;
}
else
{
c = this.stream.ReadByte();
}
// atLineEnd is set when an LF is crossed, which lets callers detect the end of a key's values.
// Tabs are skipped as well.
while( c != -1 && (c == ' ' || c == '\t' || c == '\r' || c == '\n') )
{
if( c == '\n' )
{
this.atLineEnd = true;
}
c = this.stream.ReadByte();
}
if( c == -1 )
{
this.endOfFile = true;
}
this.hasPendingChar = true;
this.pendingChar = c;
}
public void ExpectSemicolon()
{
int c;
if( hasPendingChar )
{
c = pendingChar;
this.hasPendingChar = false;
}
else
{
c = this.stream.ReadByte();
}
// The semicolon must be the very next byte; whitespace before it was already skipped by the
// previous read.
if( c != ';' )
{
throw new Exception( "Incorrect AFM File" );
}
this.SkipWhitespace();
}
public string ReadString()
{
return this.ReadToken( true );
}
public string ReadWord()
{
return this.ReadToken( false );
}
public int ReadInt()
{
string token;
token = this.ReadToken( false );
if( token != "" )
{
// A hex value is written in angle brackets; the first and last characters are dropped, so "<1F>"
// gives 31.
if( token[0] == '<' )
{
return int.Parse( token.Substring( 1, token.Length - 2 ), System.Globalization.NumberStyles.HexNumber );
}
return int.Parse( token );
}
// An empty token, as at end of file, yields 0 rather than throwing.
return 0;
}
public double ReadDouble()
{
string token = this.ReadToken( false );
if( token != "" )
{
return double.Parse( token, numberFormat );
}
return 0;
}
public bool ReadBool()
{
// Compared in lower case, so "True" and "TRUE" are accepted; any other word throws.
string token = this.ReadToken( false ).ToLower();
if( token == "true" )
{
return true;
}
if( token == "false" )
{
return false;
}
throw new Exception( "Incorrect AFM File" );
}
public List<string> ReadStringArray()
{
int c;
List<string> items = new List<string>();
if( hasPendingChar )
{
c = pendingChar;
this.hasPendingChar = false;
}
else
{
c = this.stream.ReadByte();
}
// The '[' must be the next byte after the whitespace skipped by the previous read.
if( c != '[' )
{
throw new Exception( "Incorrect Array" );
}
this.SkipWhitespace();
string item;
// The closing bracket must be its own token: "[ a b ]" yields a and b, while "b]" would be stored
// as one item and reading would go on. Reading also stops at end of file when no bracket comes.
while( !this.endOfFile && ( item = this.ReadToken( false ) ) != "]" )
{
items.Add( item );
}
return items;
}
public List<double> ReadDoubleArray()
{
List<double> values = new List<double>();
List<string> items = this.ReadStringArray();
for( int i = 0; i < items.Count; i++ )
{
// This uses the same number format as ReadDouble.
values.Add( double.Parse( items[i], numberFormat ) );
}
return values;
}
public bool EOF
{
get
{
return this.endOfFile;
}
}
public bool AtLineEnd
{
get
{
return this.atLineEnd;
}
}
}
}
