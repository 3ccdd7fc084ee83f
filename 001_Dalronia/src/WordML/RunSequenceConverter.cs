/*
 * Walks an element whose closing tag name the caller passes as ending, and sends each r node to
 * RunParser unless the reader's nesting tracker holds it back. No output is written here directly.
 */
using System;
using System.Xml;
using System.Xml.XPath;


namespace Dalronia.WordML
{
    internal class RunSequenceConverter
    {
        
        public RunSequenceConverter(WordMlReader reader, FoWriter containerWriter, FoWriter writer, string ending)
        {
            ResetFields();
            ConvertRunSequence(reader, containerWriter, writer, ending );
        }

        protected void ConvertRunSequence(WordMlReader reader, FoWriter containerWriter, FoWriter writer, string ending )
        {        
                reader.MoveToElement();
                if (!reader.IsEmptyElement)
                { 
                    // Reading stops at the first closing tag named ending, or at the end of input.
                    while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || 
                        !reader.Name.Equals(ending)))
                    {
                        switch ( reader.Name )
                        {
                            case "r":
                                // A run is skipped only when the field state is 2 and the tracker
                                // type is neither 5 nor -1. Examples: state 2 with type 3 skips
                                // the run, state 2 with type 5 parses it, and any state other than
                                // 2 parses it.
                                if (reader.GetNestingTracker().GetFieldState() != 2
                                    || reader.GetNestingTracker().GetType() == 5
                                    || reader.GetNestingTracker().GetType() == -1)
                                {
                                    new RunParser(reader, containerWriter, writer);
                                }
                                break;
                            default:
        	                    break;
                       }
                    }
                }
               
        }

        protected void ResetFields()
        {

        }
    }
}
