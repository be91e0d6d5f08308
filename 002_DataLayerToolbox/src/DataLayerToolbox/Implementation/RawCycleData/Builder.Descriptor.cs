/*
 * Supplies fixed raw-data descriptors for building cycle data. The quantity helpers ignore their
 * argument and return constants, and each nested class pairs its constants with a Value method
 * that fills one descriptor. Capacity totals are summed from the first descriptor of each memory
 * zone. The sizes feed one another: the A-scan capacity comes from PointsQuantityFor and the TFM
 * point counts come from ColumnsQuantityFor.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.MemoryZone;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using RawData = Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.RawCycleData
{
    internal static partial class Builder
    {
        public static class Descriptor
        {
            #region Non API

            /// <summary>
            /// Returns 64 for any index, the same number ColumnsQuantityFor gives, while columnQty
            /// returns 67, the number PointsQuantityFor gives.
            /// </summary>
            public static int ContextQty(uint descriptorIndex)
            {
                return 64;
            }
            public static int columnQty(uint descriptorIndex)
            {
                return 67;
            }

            /// <summary>
            /// Feeds SampleCapacity and SampleQuantity of the A-scan descriptor.
            /// </summary>
            private static int PointsQuantityFor(uint contextId)
            {
                return 67;
            }

            /// <summary>
            /// Feeds the point quantity and capacity of the TFM column descriptor.
            /// </summary>
            private static int ColumnsQuantityFor(uint contextId)
            {
                return 64;
            }

            /// <summary>
            /// Three C-scans per context, whatever the id.
            /// </summary>
            public static int CscanQuantityFor(uint contextId)
            {
                return 3;
            }

            /// <summary>
            /// Adds the SampleCapacity of the first descriptor in each zone; an empty list gives 0,
            /// and two zones of 67 give 134.
            /// </summary>
            public static int TotalPointCapacity(IReadOnlyList<IMemoryZone<RawData.AscanDescriptor>> discreteZones)
            {
                var result = 0;
                
                for (int i = 0; i < discreteZones.Count; i++)
                {
                    result += (int)discreteZones[i][0].SampleCapacity;
                }
                
                return result;
            }

            /// <summary>
            /// Same sum over PointCapacity; each zone whose first descriptor comes from
            /// TfmColumnDescriptor.Value adds 64.
            /// </summary>
            public static int TotalPointCapacity(IReadOnlyList<IMemoryZone<RawData.TfmColumnDescriptor>> discreteZones)
            {
                var result = 0;
                
                for (int i = 0; i < discreteZones.Count; i++)
                {
                    result += (int)discreteZones[i][0].PointCapacity;
                }
                
                return result;
            }

            #endregion

            #region AscanDescriptor Fields

            /// <summary>
            /// AscanDescriptor constants
            /// </summary>
            public static class AscanDescriptor
            {
                /// <summary>
                /// Sample and value ranges match at -100..100, so the sample converter takes its
                /// signed branch, with an inclusive range of 201 and a multiplier of 200/201.
                /// </summary>
                public const float RelativeStart = 1E-8f;
                public const float RelativeEnd = 5E-5f;
                public const float AmplitudeValueMin = -100;
                public const float AmplitudeValueMax = 100;
                public const Int32 AmplitudeSampleMin = -100;
                public const Int32 AmplitudeSampleMax = 100;
                public const UInt16 GateReference = 1;
                public const GateEventType gateEventType = GateEventType.FLANK;

                /// <summary>
                /// Capacity is 67 and quantity is one less, 66, for every context id.
                /// </summary>
                public static RawData.AscanDescriptor Value(uint contextId)
                {
                    return new RawData.AscanDescriptor
                    {
                        ContextId = contextId,      // No clear rule. This rule was choosen to satisfy Unit tests
                        SampleQuantity = (uint)(PointsQuantityFor(contextId) - 1),     // No clear rule. This rule was choosen to satisfy Unit tests
                        SampleCapacity = (uint)PointsQuantityFor(contextId),     // No clear rule. This rule was choosen to satisfy Unit tests
                        RelativeStart = RelativeStart,
                        RelativeEnd = RelativeEnd,
                        AmplitudeValueMin = AmplitudeValueMin,
                        AmplitudeValueMax = AmplitudeValueMax,
                        AmplitudeSampleMin = AmplitudeSampleMin,
                        AmplitudeSampleMax = AmplitudeSampleMax,
                        GateReference = GateReference,
                        GateEventType = gateEventType
                    };
                }
            }

            public static class CscanDescriptor
            {
                /// <summary>
                /// The sample range -98..98 is narrower than the value range -99..99, so a
                /// converter built from these intervals scales by 198/197 on the signed branch.
                /// </summary>
                public const float RelativeStart = 1E-1f;
                public const float RelativeEnd = 0.5f;
                public const float AmplitudeValueMin = -99;
                public const float AmplitudeValueMax = 99;
                public const Int32 AmplitudeSampleMin = -98;
                public const Int32 AmplitudeSampleMax = 98;
                public const UInt16 GateReference = 2;
                public const GateEventType gateEventType = GateEventType.PEAK;

                /// <summary>
                /// Both ids are copied through unchanged; the other fields are the constants above,
                /// with PEAK as the synchro event type.
                /// </summary>
                public static RawData.CscanDescriptor Value(uint contextId, uint gateId)
                {
                    return new RawData.CscanDescriptor
                    {
                        ContextId = contextId,
                        GateId = gateId,
                        RelativeStart = RelativeStart,
                        RelativeEnd = RelativeEnd,
                        AmplitudeValueMin = AmplitudeValueMin,
                        AmplitudeValueMax = AmplitudeValueMax,
                        AmplitudeSampleMin = AmplitudeSampleMin,
                        AmplitudeSampleMax = AmplitudeSampleMax,
                        GateReference = GateReference,
                        SynchroGateEventType = gateEventType
                    };
                }
            }

            public static class CscanValueDescriptor
            {
                /// <summary>
                /// Value returns a new descriptor with only this type set.
                /// </summary>
                public const DataType Type = DataType.PACK_I;

                public static RawData.CscanValueDescriptor Value()
                {
                    return new RawData.CscanValueDescriptor
                    {
                        Type = Type
                    };
                }
            }
            public static class TfmColumnDescriptor
            {
                public const float AmplitudeValueMin = -99;
                public const float AmplitudeValueMax = 99;

                /// <summary>
                /// PointQuantity and PointCapacity both come from ColumnsQuantityFor, so both are
                /// 64, unlike the A-scan descriptor where quantity is one less than capacity.
                /// </summary>
                public static RawData.TfmColumnDescriptor Value(uint columnId)
                {
                    return new RawData.TfmColumnDescriptor
                    {
                        ColumnId = columnId,
                        PointQuantity = (uint)ColumnsQuantityFor(columnId),     // No clear rule. This rule was choosen to satisfy Unit tests
                        PointCapacity = (uint)ColumnsQuantityFor(columnId),     // No clear rule. This rule was choosen to satisfy Unit tests
                        AmplitudeValueMin = AmplitudeValueMin,
                        AmplitudeValueMax = AmplitudeValueMax
                    };
                }
            }
            public static class ConfigId
            {
                public const int Reserved1 = 1;
                public const int Reserved2 = 2;

                /// <summary>
                /// The two acquisition values pass through unchanged; the reserved fields are
                /// always 1 and 2.
                /// </summary>
                public static RawData.ConfigId Value(uint notStoppingAcquisition,
                                                     uint stoppingAcquisition)
                {
                    return new RawData.ConfigId
                    {
                        NotStoppingAcquisition = notStoppingAcquisition,
                        StoppingAcquisition = stoppingAcquisition,
                        Reserved1 = Reserved1,
                        Reserved2 = Reserved2
                    };
                }
            }

            public static class DigitalInputDescriptor
            {
                /// <summary>
                /// The mask 7 has its three low bits set, one per declared input.
                /// </summary>
                public const Int32 DigitalInputQuantity = 3;         // No clear rule. This rule was choosen to satisfy Unit tests
                public const Int32 AvailableDigitalInputMask = 7;      // No clear rule. This rule was choosen to satisfy Unit tests

                public static RawData.DigitalInputDescriptor Value()
                {
                    return new RawData.DigitalInputDescriptor
                    {
                        DigitalInputQuantity = DigitalInputQuantity,
                        AvailableDigitalInputMask = AvailableDigitalInputMask
                    };
                }
            }
            public static class EncodersDescriptor
            {
                /// <summary>
                /// Value sets only EncoderId; Qty is not used by it.
                /// </summary>
                public const int Qty = 3;         // No clear rule. This rule was choosen to satisfy Unit tests

                public static RawData.EncodersDescriptor Value(uint encoderId)
                {
                    return new RawData.EncodersDescriptor
                    {
                        EncoderId = encoderId
                    };
                }
            }
            #endregion
        }
    }
}
