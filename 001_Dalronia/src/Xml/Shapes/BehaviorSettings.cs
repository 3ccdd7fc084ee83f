namespace Dalronia.XML.Shapes
{
    internal class BehaviorSettings : FormulaShape
    {
        /// <summary>
        /// Private, so outside code must supply name, context and source.
        /// </summary>
        private BehaviorSettings()
        {
        }

        public BehaviorSettings(AttributeKey name, NodeContext context, NodeSource source) : base(name, context, source)
        {
        }
    }
}
