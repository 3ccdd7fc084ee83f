namespace Dalronia.Drawing.Colors
{
    /// <summary>
    /// Base of the calibrated (CIE-based) spaces: CalRgbColorSpace, the Lab space GrayColor and
    /// SampleStreamMapping. They pass the limits of their components, as min/max pairs, to the
    /// colour-space base and implement its members themselves.
    /// </summary>
    public abstract class IndexedMapping : ColorSpace
    {
        protected IndexedMapping(params double[] range)
            : base(range)
        {
        }
    }
}
