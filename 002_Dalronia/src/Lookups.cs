/*
 * Holds ten static maps from names to integer codes, covering fonts, colors, operators, encodings,
 * filters, shadings, resources, patterns, images and streams. None is created here, so each stays
 * null until assigned.
 */
using System.Collections.Generic;

internal class Lookups
{
    internal static Dictionary<string, int> FontNames;
    internal static Dictionary<string, int> ColorNames;
    internal static Dictionary<string, int> OperatorNames;
    internal static Dictionary<string, int> EncodingNames;
    internal static Dictionary<string, int> FilterNames;
    internal static Dictionary<string, int> ShadingNames;
    internal static Dictionary<string, int> ResourceNames;
    internal static Dictionary<string, int> PatternNames;
    internal static Dictionary<string, int> ImageNames;
    internal static Dictionary<string, int> StreamNames;
}
