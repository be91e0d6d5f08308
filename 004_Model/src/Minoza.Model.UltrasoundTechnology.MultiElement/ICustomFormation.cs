using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// A phased array formation from a custom focal law file.
    /// </summary>
    public interface ICustomFormation
    {
        /// <summary>
        /// Gets the contexts.
        /// </summary>
        IContextCollection Contexts { get; }

        /// <summary>
        /// Gets the law filename.
        /// </summary>
        IReadOnlyValueProperty<string> LawFilename { get; }

        /// <summary>
        /// Sets file name.
        /// </summary>
        void SetFileName(string fileName);

        /// <summary>
        /// Gets the a scan window.
        /// </summary>
        IAScanWindow AScanWindow { get; }

        /// <summary>
        /// Gets the c scan gate accessor.
        /// </summary>
        ICScanGateAccessor CScanGateAccessor { get; }
    }
}
