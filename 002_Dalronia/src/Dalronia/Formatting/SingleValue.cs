namespace Dalronia
{
    /// <summary>
    /// A side map that starts with the same value on every side (the box models' empty border,
    /// padding and margin sets: new SingleValue&lt;Border&gt;(Border.Empty)).
    /// </summary>
    public class SingleValue<T> : SideMap<T>
    {
        public SingleValue(T value)
            : base(value, value, value, value)
        {
        }
    }
}
