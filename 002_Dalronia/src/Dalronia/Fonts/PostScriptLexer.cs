/*
 * Splits a PostScript font program into objects one at a time: comments, literal and hex strings,
 * integers, reals, radix numbers, booleans, null, names and an end-of-stream marker. NextObject
 * skips whitespace and chooses a reader by the first character, and the readers classify each byte
 * through a 256-entry table built once in the static constructor. A single pushed-back character
 * lets a reader return the byte that ended a token. The Stream property and GetBytes undo that
 * pushback by seeking, so callers can read raw bytes from the right position.
 */
using System;
using System.IO;
using System.Text;
namespace Dalronia.Fonts
{
internal class PostScriptLexer
{
private const char LineFeed = '\n';
private const char CarriageReturn = '\r';
private const char NullChar = '\0';
[Flags]
private enum CharClass : byte
{
Char = 0,
Whitespace = 1,
Numeric = 2,
Delimiter = 4,
HexDigit = 8,
Letter = 16
}

private static CharClass[] charClasses;
private Stream stream;
/// <summary>
/// Holds at most one character; a second PushBack before a read replaces the first.
/// </summary>
private char pushedChar;
private bool hasPushedChar;
public PostScriptLexer( Stream stream )
{
this.stream = stream;
this.hasPushedChar = false;
}
private CharClass CurrentClass
{
get
{
return GetClass( this.pushedChar );
}
}
/// <summary>
/// Gives the value of a digit or letter in the given base, e.g. 'b' in base 16 gives 11, and fails
/// when the base is outside 2-36 or the value reaches the base, as '8' in base 8. Other characters
/// yield 0 and succeed.
/// </summary>
private bool TryDigitValue( char c, long radix, out long value )
{
value = 0L;
if( radix < 2L || radix > 36L )
{
return false;
}
if( Char.IsDigit( c ) )
{
value = c - '0';
}
if( Char.IsLetter( c ) )
{
value = Char.ToLower( c ) - 'a' + 10;
}
if( value >= radix )
{
return false;
}
return true;
}
private CharClass GetClass( char c )
{
return PostScriptLexer.charClasses[(int)c];
}
private void PushBack( char c )
{
this.pushedChar = c;
this.hasPushedChar = true;
}
/// <summary>
/// A pushed-back character is served before the stream; false is returned only at end of stream.
/// </summary>
private bool ReadChar( out char c )
{
int value;
c = '\0';
if( this.hasPushedChar )
{
this.hasPushedChar = false;
c = this.pushedChar;
return true;
}
value = this.stream.ReadByte();
if( value == -1 )
{
return false;
}
c = (char)value;
return true;
}
private PsComment ReadComment()
{
char c;
StringBuilder stringBuilder = new StringBuilder( "" );
// Reads to the end of the line; the CR or LF is consumed and not stored, and the leading '%' was
// already consumed by NextObject.
while( this.ReadChar( out c ) )
{
if( c == '\n' || c == '\r' )
{
break;
}
stringBuilder.Append( c );
}
return new PsComment( stringBuilder.ToString() );
}
private PsString ReadHexString()
{
char c;
StringBuilder stringBuilder;
CharClass charClass;
byte b;
bool highNibble;
long digit;
stringBuilder = new StringBuilder( "" );
b = 0;
highNibble = true;
while( this.ReadChar( out c ) )
{
charClass = this.GetClass( c );
if( charClass == CharClass.Whitespace )
{
continue;
}
// Accepts the classes held by 0-9, A-F, a-f and '#'; any other non-whitespace character except '>'
// throws.
if( charClass == CharClass.Letter
|| charClass == ( CharClass.Numeric | CharClass.Letter )
|| charClass == ( CharClass.Numeric | CharClass.HexDigit | CharClass.Letter ) )
{
// Each pair of digits makes one byte, emitted after the low nibble: "4A" gives 0x4A.
b *= 16;
this.TryDigitValue( c, 16L, out digit );
b += (byte)digit;
if( !highNibble )
{
stringBuilder.Append( (char)b );
b = 0;
}
highNibble = !highNibble;
continue;
}
if( c == '>' )
{
// An odd final digit is taken as a high nibble padded with zero, so "<4>" yields 0x40.
if( !highNibble )
{
stringBuilder.Append( (char)( 16 * b ) );
}
return new PsString( stringBuilder.ToString(), true );
}
throw new Exception( "Unexpected character found while reading HEX string" );
}
throw new Exception( "Unexpected EOF found while reading HEX string" );
}
private PsString ReadLiteralString()
{
char c;
StringBuilder stringBuilder;
bool pendingCarriageReturn;
int depth;
stringBuilder = new StringBuilder( "" );
pendingCarriageReturn = false;
depth = 0;
while( this.ReadChar( out c ) )
{
// A backslash-CR line continuation must be followed by LF, which is skipped too.
if( pendingCarriageReturn )
{
pendingCarriageReturn = false;
if( c == '\n' )
{
continue;
}
throw new Exception( "CR character is not followed by LF character" );
}
switch( c )
{
// Balanced parentheses are kept in the text and counted, so only an unmatched ')' ends the string.
case '(':
depth++;
break;
case ')':
if( depth == 0 )
{
return new PsString( stringBuilder.ToString(), false );
}
depth--;
break;
case '\\':
if( !this.ReadChar( out c ) )
{
throw new Exception( "Unexpected EOF found while reading string" );
}
switch( c )
{
// A backslash before a newline joins the lines and adds nothing.
case '\n':
continue;
case '\r':
pendingCarriageReturn = true;
continue;
case '(':
c = '(';
break;
case ')':
c = ')';
break;
case 'n':
c = '\n';
break;
case 'r':
c = '\r';
break;
case 't':
c = '\t';
break;
case 'b':
c = '\b';
break;
case 'f':
c = '\f';
break;
case '\\':
c = '\\';
break;
default:
// Reads up to three octal digits, as HexDigit is set only for 0-7, e.g. \101 gives 65, 'A'; the
// character after them is pushed back to be read next.
char octal = (char)0;
int i;
for( i = 0; i < 3; i++ )
{
if( ( this.GetClass( c ) & CharClass.HexDigit ) == 0 )
{
break;
}
octal = (char)( octal * 8 + ( c - '0' ) );
if( !this.ReadChar( out c ) )
{
throw new Exception( "Unexpected EOF found while reading sting" );
}
}
// A backslash followed by any character not handled above is an error.
if( i == 0 )
{
throw new Exception( "Unexpected character found while reading sting" );
}
this.PushBack( c );
c = octal;
break;
}
break;
}
stringBuilder.Append( c );
}
throw new Exception( "Unexpected EOF found while reading sting" );
}
private IFontObject ReadToken( bool literal )
{
char current = (char)0;
char previous = (char)0;
bool isInteger;
bool isRadix;
bool isReal;
bool hasDot = false;
bool hasRadixMark = false;
bool hasExponent = false;
if( literal )
{
// A literal name must begin with '/', which NextObject pushed back; it is consumed here and left
// out of the name.
if( !this.ReadChar( out current ) || current != '/' )
{
throw new Exception( "Bad literal name found" );
}
}
// Each number form starts as possible and is ruled out as characters arrive; literal names skip
// number parsing.
isInteger = isRadix = isReal = ( !literal );
double fraction = 0;
double fractionScale = 1;
int exponent = 0;
int sign = 0;
int exponentSign = 0;
long integerPart = 0;
long radixValue = 0;
StringBuilder text = new StringBuilder();
int signValue;
long digit;
CharClass charClass;
do
{
previous = current;
if( !this.ReadChar( out current ) )
{
break;
}
charClass = this.GetClass( current );
if( charClass == CharClass.Whitespace || charClass == CharClass.Delimiter )
{
// The ending whitespace or delimiter is pushed back so the next NextObject call sees it.
this.PushBack( current );
break;
}
text.Append( current );
if( ( charClass & CharClass.Numeric ) == 0 )
{
isInteger = ( isReal = false );
}
if( ( charClass & CharClass.Letter ) == 0 )
{
isRadix = false;
}
if( isInteger || isReal || isRadix )
{
switch( charClass )
{
case CharClass.Numeric:
if( isInteger || isReal )
{
switch( current )
{
case '+':
case '-':
signValue = 1;
if( current == '-' )
{
signValue = -1;
}
// A sign counts only as the first character; right after e or E it becomes the exponent sign, and
// anywhere else it turns the token into a name.
if( previous == 0 && sign == 0 )
{
sign = signValue;
}
else
{
if( Char.ToLower( previous ) == 'e' && exponentSign == 0 )
{
exponentSign = signValue;
}
else
{
isInteger = ( isReal = false );
}
}
break;
case '.':
if( sign == 0 )
{
sign = 1;
}
if( hasDot )
{
isInteger = ( isReal = false );
}
else
{
hasDot = true;
isInteger = ( isRadix = false );
}
break;
}
}
break;
case CharClass.Letter:
case CharClass.Numeric | CharClass.Letter:
case CharClass.Numeric | CharClass.HexDigit | CharClass.Letter:
// '#' turns the digits read so far into the base: "16#FF" gives 255 and "8#17" gives 15.
if( current == '#' )
{
hasRadixMark = true;
}
else
{
if( Char.ToLower( current ) == 'e' )
{
hasExponent = true;
isInteger = false;
if( previous == 0 )
{
isRadix = ( isReal = false );
}
}
else
{
if( isRadix && hasRadixMark )
{
if( !this.TryDigitValue( current, integerPart, out digit ) )
{
isRadix = false;
}
else
{
// radixValue accumulates digits in base integerPart.
radixValue = radixValue * integerPart;
radixValue = radixValue + digit;
}
}
else
{
if( !hasDot && !hasRadixMark && !hasExponent )
{
if( sign == 0 )
{
sign = 1;
}
if( ( charClass & CharClass.Numeric ) == 0 )
{
isInteger = ( isRadix = ( isReal = false ) );
}
else
{
integerPart = integerPart * 10;
integerPart += ( current - '0' );
}
}
else
{
// Digits after the point add shrinking fractions, so "1.25" adds 0.2 then 0.05.
if( !hasExponent && hasDot && isReal )
{
fractionScale = fractionScale / 10;
fraction = fraction + ( current - '0' ) * fractionScale;
}
else
{
if( hasExponent && isReal )
{
if( exponentSign == 0 )
{
exponentSign = 1;
}
exponent = exponent * 10;
exponent += ( current - '0' );
}
}
}
}
}
}
break;
default:
isInteger = ( isRadix = ( isReal = false ) );
break;
}
}
} while( this.GetClass( current ) != CharClass.Whitespace && this.GetClass( current ) != CharClass.Delimiter );
if( isInteger )
{
return new PdfInteger( sign * integerPart );
}
if( isReal )
{
// Worked example: "-1.5e2" has sign -1, integer 1, fraction 0.5 and exponent 2 with sign 1, giving
// -150; without an exponent both stay 0, so the power is 1.
return new PdfReal( sign * ( integerPart + fraction ) * System.Math.Pow( 10, exponent * exponentSign ) );
}
if( isRadix )
{
return new PdfInteger( radixValue );
}
// Tokens that are not numbers are checked against the keywords, then become names.
if( text.ToString() == "true" )
{
return new PsBoolean( true );
}
if( text.ToString() == "false" )
{
return new PsBoolean( false );
}
if( text.ToString() == "null" )
{
return PsNull.Instance;
}
string name = text.ToString();
// The Type 1 shorthands RD, ND and NP are mapped to their symbolic forms -|, |- and |, so callers
// need check only one spelling.
if( name == "RD" )
{
name = "-|";
}
else if( name == "ND" )
{
name = "|-";
}
else if( name == "NP" )
{
name = "|";
}
return new PsName( name, literal );
}
public IFontObject NextObject()
{
char current;
do
{
if( !this.ReadChar( out current ) )
{
return PsEof.Instance;
}
} while( this.GetClass( current ) == CharClass.Whitespace );
// The first significant character picks the reader.
switch( current )
{
case '%':
return this.ReadComment();
case '(':
return this.ReadLiteralString();
case ')':
throw new Exception( "Invalid STRING delimiter found!" );
case '[':
case ']':
case '{':
case '}':
// Brackets and braces are returned as single-character executable names.
return new PsName( current.ToString(), false );
case '/':
this.PushBack( current );
return this.ReadToken( true );
case '<':
if( !this.ReadChar( out current ) )
{
throw new Exception( "Unexpected EOF found!" );
}
if( current == '<' )
{
return new PsName( "<<", false );
}
// Any character other than a second '<' starts a hex string and is pushed back to be decoded.
this.PushBack( current );
return this.ReadHexString();
case '>':
if( !this.ReadChar( out current ) )
{
throw new Exception( "Unexpected EOF found!" );
}
if( current == '>' )
{
return new PsName( ">>", false );
}
// A '>' not followed by another '>' throws, since a hex string's closing '>' is consumed by
// ReadHexString.
throw new Exception( "Incorrect PostScript File" );
default:
this.PushBack( current );
return this.ReadToken( false );
}
}
public Stream Stream
{
get
{
// Seeking back one byte returns the pushed-back character to the stream, so raw reads start at it;
// the stream must support seeking.
if( this.hasPushedChar )
{
this.hasPushedChar = false;
this.stream.Seek( -1L, SeekOrigin.Current );
}
return this.stream;
}
}
public byte[] GetBytes( int count )
{
if( this.hasPushedChar )
{
this.hasPushedChar = false;
this.stream.Seek( -1L, SeekOrigin.Current );
}
// One whitespace byte is skipped; any other byte is stepped back over so it starts the block.
// A -1 at end of stream maps to char 0xFFFF and indexes past the table.
if( this.GetClass( (char)this.stream.ReadByte() ) != CharClass.Whitespace )
{
this.stream.Seek( -1L, SeekOrigin.Current );
}
// count bytes are read raw, without tokenizing.
byte[] buffer = new byte[count];
this.stream.Read( buffer, 0, count );
return buffer;
}
static PostScriptLexer()
{
// Unassigned entries default to Char, so letters outside A-F and other printable characters only
// ever form names.
CharClass[] table = new CharClass[256];
table[0] = CharClass.Whitespace;
table['\t'] = CharClass.Whitespace;
table['\n'] = CharClass.Whitespace;
table['\f'] = CharClass.Whitespace;
table['\r'] = CharClass.Whitespace;
table[' '] = CharClass.Whitespace;
table['#'] = CharClass.Letter;
table['%'] = CharClass.Delimiter;
table['('] = CharClass.Delimiter;
table[')'] = CharClass.Delimiter;
table['/'] = CharClass.Delimiter;
table['<'] = CharClass.Delimiter;
table['>'] = CharClass.Delimiter;
table['['] = CharClass.Delimiter;
table[']'] = CharClass.Delimiter;
table['{'] = CharClass.Delimiter;
table['}'] = CharClass.Delimiter;
table['+'] = CharClass.Numeric;
table['-'] = CharClass.Numeric;
table['.'] = CharClass.Numeric;
for( char c = '0'; c <= '7'; c++ )
{
table[c] = CharClass.Numeric | CharClass.HexDigit | CharClass.Letter;
}
table['8'] = CharClass.Numeric | CharClass.Letter;
table['9'] = CharClass.Numeric | CharClass.Letter;
for( char c = 'A'; c <= 'F'; c++ )
{
table[c] = CharClass.Letter;
table[c + 32] = CharClass.Letter;
}
// E and e also get Numeric as exponent markers, overwriting the Letter-only entries set in the
// loop above.
table['E'] = CharClass.Numeric | CharClass.Letter;
table['e'] = CharClass.Numeric | CharClass.Letter;
PostScriptLexer.charClasses = table;
}
}
}
