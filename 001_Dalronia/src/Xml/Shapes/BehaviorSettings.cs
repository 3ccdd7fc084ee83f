/*
 * Declares a FormulaShape subtype whose only members are its two constructors.
 */
namespace Dalronia.XML.Shapes
{
    using AttributeKey = Dalronia.XML.QualifiedName;
    using NodeContext = Dalronia.XML.IXmlNode;
    using NodeSource = Dalronia.XML.ElementInfo;
    internal class BehaviorSettings : FormulaShape
    {
        /// <summary>
        /// Private, so code outside this class cannot create an instance without arguments.
        /// </summary>
        private BehaviorSettings()
        {
        }

        /// <summary>
        /// Passes all three arguments unchanged to the FormulaShape constructor.
        /// </summary>
        public BehaviorSettings(AttributeKey name, NodeContext context, NodeSource source) : base(name, context, source)
        {
        }
    }
}
