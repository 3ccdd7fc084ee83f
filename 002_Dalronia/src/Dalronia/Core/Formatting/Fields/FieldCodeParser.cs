/*
 * Turns a field statement into a FieldExpression in two passes. Tokenize splits the stored
 * statement into words, quoted strings and backslash switches. ParseField walks those tokens as
 * groups of a field name, an optional instruction, and switch/argument pairs. Each group goes to
 * the FieldTable given at construction through TryEvaluate, and the first group it accepts becomes
 * the result. That result is marked as a page number field when its name is PAGE, NUMPAGES or
 * PAGEREF. Nothing is parsed until ParseField is called, and each call tokenizes the statement
 * afresh.
 */
using System;
using System.Collections.Generic;
using Dalronia.Components;

namespace Dalronia.Core.Formatting.Fields
{
    using FieldFactory = Dalronia.Core.Formatting.Fields.FieldTable;
    using PackageItem = Dalronia.Office.Formatting.Fields.FieldKinds.PackageItem;
    class FieldCodeParser
    {
        /// <summary>
        /// Raw field statement as given to the constructor; Tokenize reads it on each ParseField
        /// call.
        /// </summary>
        string fieldStatement;
        /// <summary>
        /// Receives each name, instruction and switch group through TryEvaluate and, when it
        /// accepts one, writes the value that becomes the result's type.
        /// </summary>
        FieldFactory factory;

        public FieldCodeParser(string statement, FieldFactory factory)
        {
            this.fieldStatement = statement;
            this.factory = factory;
        }

        /// <summary>
        /// Scans left to right. Characters that are not letters, digits, symbols or punctuation,
        /// such as spaces, only separate tokens. Backslash counts as punctuation, so a switch like
        /// \* is its own token. For PAGE \* MERGEFORMAT the tokens are PAGE, \* and MERGEFORMAT.
        /// </summary>
        protected List<string> Tokenize()
        {
            fieldStatement.Replace(@"\\", @"\");
            List<string> tokens = new List<string>();
            for (int i = 0; i < fieldStatement.Length; i++)
            {
                // A double quote opens a string only when it is not the first character and no
                // backslash precedes it. Otherwise it falls to the word branch below, where a
                // quote counts as punctuation.
                if (fieldStatement[i] == '\"' && i > 0 && fieldStatement[i - 1] != '\\')
                { // beginning of string
                    int j = i + 1;
                    for (; j < fieldStatement.Length; j++)
                    {
                        // The string closes at the next quote not preceded by a backslash, and the
                        // token is the text between the two quotes, with any backslashes before
                        // inner quotes kept.
                        if (fieldStatement[j] == '\"' && fieldStatement[j - 1] != '\\')
                        {
                            tokens.Add(fieldStatement.Substring(i + 1, j - i - 1));
                            break;
                        }
                    }
                    // With no closing quote, everything after the opening quote becomes the token.
                    if (j == fieldStatement.Length)
                    {
                        tokens.Add(fieldStatement.Substring(i + 1));
                    }
                    // Together with the loop's i++, scanning resumes one character past the
                    // closing quote.
                    i = j;

                }
                else if (Char.IsLetterOrDigit(fieldStatement, i) || Char.IsSymbol(fieldStatement, i) || (Char.IsPunctuation(fieldStatement, i)))
                {
                    int j = i + 1;
                    // A word runs until the first separator character or the end of the statement.
                    for (; j < fieldStatement.Length && (Char.IsLetterOrDigit(fieldStatement, j) || Char.IsSymbol(fieldStatement, j) || Char.IsPunctuation(fieldStatement, j)); j++) ;
                    tokens.Add(fieldStatement.Substring(i, j - i));
                    // The loop's i++ then steps over the character that ended the word.
                    i = j;
                }
            }
            return tokens;
        }
        /// <summary>
        /// Returns the first group that TryEvaluate accepts. When none is accepted, including when
        /// there are no tokens at all, it returns an empty FieldExpression.
        /// </summary>
        public FieldExpression ParseField()
        {
            List<string> tokens = Tokenize();
            // Shared by every TryEvaluate call in the loop rather than reset for each group.
            string destination = "";
            for (int i = 0; i < tokens.Count; i++)
            {
                string instruction = string.Empty;
                string fieldName = tokens[i];
                List<PackageItem> optionsExpressions =
                        new List<PackageItem>();
                // The token after the name is taken as its instruction unless it starts with a
                // backslash.
                if (i + 1 < tokens.Count && !tokens[i + 1].StartsWith(@"\"))
                {
                    instruction = tokens[++i];
                }
                // Switches are taken in pairs with the following token as their argument. A switch
                // that is the last token has no argument, so it is not taken and is tried as the
                // next field name. For tokens X and \a, X is evaluated with no options; if that
                // fails, \a becomes the next name.
                while (i + 2 < tokens.Count && tokens[i + 1].StartsWith(@"\"))
                {
                    PackageItem optionExpression =
                            new PackageItem(tokens[i + 1], tokens[i + 2]);
                    optionsExpressions.Add(optionExpression);
                    i = i + 2;
                }
                if (factory.TryEvaluate(fieldName, instruction, optionsExpressions.ToArray(), ref destination))
                {
                    FieldExpression expression = new FieldExpression();
                    expression.type = destination;
                    expression.options = 4u;
                    // All three page-related names set isCurrentPageNumberField; only the text
                    // flag tells them apart.
                    if (fieldName == "PAGE")
                    {
                        expression.isCurrentPageNumberField = true;
                        expression.fieldFlags = TextNode.TextFlags.Option1;
                    }
                    if (fieldName == "NUMPAGES")
                    {
                        expression.isCurrentPageNumberField = true;
                        expression.fieldFlags = TextNode.TextFlags.Option2;
                    }
                    if (fieldName == "PAGEREF")
                    {
                        expression.isCurrentPageNumberField = true;
                        expression.fieldFlags = TextNode.TextFlags.Option8;
                    }
                    return expression;
                }
            }
            return new FieldExpression();
        }
    }

    /// <summary>
    /// The result of a field statement (FieldCodeParser.ParseField): the value the field gives
    /// (type; the Value the layout shows), whether it is a page number field (PAGE, NUMPAGES,
    /// PAGEREF) and the text flags that tell these apart on the result's text node.
    /// </summary>
    internal class FieldExpression : Dalronia.Formatting.Fields.FieldResult
    {
        public uint options;
        public bool isCurrentPageNumberField;
        public TextNode.TextFlags fieldFlags;

        public string type
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
