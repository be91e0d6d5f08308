// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using GateID = Minoza.Model.UltrasoundTechnology.Gate.GateID;
using ModelDataType = Minoza.Model.Data.DataType;
using ModelGateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;

namespace Minoza.BusinessCore.Utils
{
    /// <summary>
    /// The gate data exported: which gate, which event, which data.
    /// </summary>
    public sealed class GateSettings
    {
        /// <summary>
        /// Creates the settings of an exported gate.
        /// </summary>
        public GateSettings(GateID gateId, ModelGateEventType eventType, ModelDataType dataType)
        {
            GateId = gateId;
            EventType = eventType;
            DataType = dataType;
        }

        /// <summary>Gets the gate.</summary>
        public GateID GateId { get; }

        /// <summary>Gets the event of the gate the positions are read at.</summary>
        public ModelGateEventType EventType { get; }

        /// <summary>Gets the data exported: amplitude or position.</summary>
        public ModelDataType DataType { get; }
    }
}
