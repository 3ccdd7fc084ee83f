namespace Dalronia.Markup.Attributes
{
    using System;
    using System.Xml;
    using Dalronia.n22AF;
    using Dalronia.Xml;
    using Dalronia.n5619;

    /// --doc
    /// <summary>
    /// Разбирает ссылку, которая может начинаться с символа '#'.
    /// </summary>
    /// --/doc
    internal class HashReferenceParser : ReferenceParserBase
    {
        #region Конструкторы

        /// --doc
        /// <summary>
        /// Создает новый объект.
        /// </summary>
        /// --/doc
        public HashReferenceParser()
        {
        }

        /// --doc
        /// <summary>
        /// Создает новый объект.
        /// </summary>
        /// 
        /// <param name="tag">
        /// Тэг.
        /// </param>
        /// 
        /// <param name="socketTag">
        /// Socket тэга.
        /// </param>
        /// 
        /// <param name="attributeName">
        /// Имя атрибута.
        /// </param>
        /// --/doc
        public HashReferenceParser(Tag tag, Tag socketTag, Dalronia.Xml.AttributeName attributeName) : base(tag, socketTag, attributeName)
        {
        }

        #endregion

        /// --doc
        /// <summary>
        /// Выполняет разбор атрибута.
        /// </summary>
        /// 
        /// <param name="value">
        /// Значение атрибута.
        /// </param>
        /// 
        /// <param name="node">
        /// Контекст.
        /// </param>
        /// 
        /// <param name="lineInfo">
        /// Текущее значение.
        /// </param>
        /// 
        /// <param name="context">
        /// Контейнер данных.
        /// </param>
        /// --/doc
        public override void Parse(CharCursor value, Dalronia.Xml.XmlNode node, IXmlLineInfo lineInfo, ParseContext context)
        {
            // The whole cursor is copied so the test and the cut work on plain text.
            string text = value.ToString(0, value.Length);
            // Only one leading '#' is dropped, so "#top" becomes "top" and "##top" becomes "#top".
            // A value without '#', including an empty one, is passed on unchanged.
            if(text.StartsWith("#"))
                text = text.Substring(1);
            // With no inner parser set, the value is silently ignored and nothing is reported.
            // Otherwise the trimmed text goes in a new cursor, not the original one.
            if(n68E0 != null)
                n68E0.Parse(CharCursor.Create(text), node, lineInfo, context);
        }
    }
}
