using System;
using System.Xml.Serialization;

namespace Serialization.Writers
{
    /// <summary>
    /// Converter class
    /// </summary>
    public abstract class ValueConverter : RecordBase
    {
        /// <summary>
        /// Converts the given source
        /// </summary>
        /// <param name="source">Source</param>
        public abstract void Convert<T>(T source);

    }
}
