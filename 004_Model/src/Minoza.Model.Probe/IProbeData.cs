using System;
using System.ComponentModel;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// A probe or a wedge of the probe databases.
    /// </summary>
    public interface IProbeData
    {
        /// <summary>
        /// Occurs when the key changed.
        /// </summary>
        event PropertyChangedEventHandler ProbeKeyChanged;

        /// <summary>
        /// Occurs when a value of the probe or wedge changed.
        /// </summary>
        event Action<IProbeData> Changed;

        /// <summary>
        /// Gets the key.
        /// </summary>
        ProbeKey ProbeKey { get; }

        /// <summary>
        /// Gets whether the probe or wedge cannot be edited.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets the long name (model and user defined identifier).
        /// </summary>
        string LongName { get; }

        /// <summary>
        /// Gets the short name (model).
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// Gets the serie.
        /// </summary>
        IValueProperty<string> Serie { get; }

        /// <summary>
        /// Gets the model.
        /// </summary>
        IValueProperty<string> Model { get; }

        /// <summary>
        /// Gets the user defined identifier (a serial number or a name).
        /// </summary>
        IValueProperty<string> UserDefinedIdentifier { get; }

        /// <summary>
        /// Gets whether the key is valid.
        /// </summary>
        IValueProperty<bool> IsProbeKeyValid { get; }

        /// <summary>
        /// Gets whether the probe has an integrated wedge.
        /// </summary>
        IValueProperty<bool> IsIntegratedWedge { get; }

        /// <summary>
        /// Gets the kind of elements.
        /// </summary>
        IChoiceProperty<ProbeElementType> ElementType { get; }

        /// <summary>
        /// Gets the conventional pulsing transducer, or null.
        /// </summary>
        ISingleElementTransducer SingleElementPulser { get; }

        /// <summary>
        /// Gets the conventional receiving transducer of a pitch-catch probe, or null.
        /// </summary>
        ISingleElementTransducer SingleElementReceiver { get; }

        /// <summary>
        /// Gets the conventional wedge, or null.
        /// </summary>
        ISingleElementWedge SingleElementWedge { get; }

        /// <summary>
        /// Gets the phased array transducer, or null.
        /// </summary>
        IMultiElementTransducer MultiElementTransducer { get; }

        /// <summary>
        /// Gets where the first element of the phased array transducer is.
        /// </summary>
        IChoiceProperty<TransducerOrientation> MultiElementTransducerOrientation { get; }

        /// <summary>
        /// Gets the phased array wedge, or null.
        /// </summary>
        IMultiElementWedge MultiElementWedge { get; }

        /// <summary>
        /// Gets the phased array dual wedge, or null.
        /// </summary>
        IMultiElementDualWedge MultiElementDualWedge { get; }

        /// <summary>
        /// Gets whether the serie is the default one.
        /// </summary>
        /// <returns>True for the default serie.</returns>
        bool IsDefaultSerie();

        /// <summary>
        /// Gets whether the model is the default one.
        /// </summary>
        /// <returns>True for the default model.</returns>
        bool IsDefaultModel();

        /// <summary>
        /// Gets whether the serial number is the default one.
        /// </summary>
        /// <returns>True for the default serial number.</returns>
        bool IsDefaultSerialNumber();

        /// <summary>
        /// Gets the default serie.
        /// </summary>
        /// <returns>The default serie.</returns>
        string GetDefaultSerie();
    }
}
