using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Indication
{
    /// <summary>
    /// A kind of defect an indication can be classified as.
    /// </summary>
    public interface IDefectType : IEquatable<IDefectType>, IDisposable
    {
        /// <summary>
        /// Gets the key in the defect type database.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        IValueProperty<string> Name { get; }
    }
}
