/*
 * Decides whether an axis or palette may be zoomed, based on the application state that the
 * accessor returns on each query. Two tables, built for each instance, list the zoomable types for
 * each state. A state with no entry in a table allows nothing.
 */
using System;
using System.Collections.Generic;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal sealed class StateAwareZoomAvailabilityRules : IZoomAvailabilityRules
    {
        private readonly Func<State> _currentStateAccessor;
        private readonly IReadOnlyDictionary<State, ICollection<AxisType>> _zoomableAxisTypes = GetZoomableAxisTypes();
        private readonly IReadOnlyDictionary<State, ICollection<PaletteType>> _zoomablePaletteTypes = GetZoomablePaletteTypes();

        public StateAwareZoomAvailabilityRules(Func<State> currentStateAccessor)
        {
            _currentStateAccessor = currentStateAccessor;
        }

        public bool IsAvailable(AxisType axisType)
        {
            var currentState = _currentStateAccessor();
            // Example: bscanViewDepth is allowed in REPLAY but excluded in CONFIG. Any state other
            // than CONFIG, HISTORY and REPLAY returns false.
            return _zoomableAxisTypes.TryGetValue(currentState, out var availableTypes) && availableTypes.Contains(axisType);
        }

        public bool IsAvailable(PaletteType paletteType)
        {
            var currentState = _currentStateAccessor();
            // REPLAY has no palette entry, so no palette can be zoomed during replay.
            return _zoomablePaletteTypes.TryGetValue(currentState, out var availableTypes) && availableTypes.Contains(paletteType);
        }

        private static IReadOnlyDictionary<State, ICollection<AxisType>> GetZoomableAxisTypes()
        {
            // CONFIG allows every axis type except the three view depths. HISTORY excludes the
            // C-scan and S-scan depths and altViewIndex, but keeps bscanViewDepth. REPLAY lists
            // six axes explicitly.
            return new Dictionary<State, ICollection<AxisType>>
            {
                [State.CONFIG] = EnumUtils.GetAllValuesBut(AxisType.bscanViewDepth, AxisType.sscanViewDepth, AxisType.cscanViewDepth),
                [State.HISTORY] = EnumUtils.GetAllValuesBut(AxisType.cscanViewDepth, AxisType.sscanViewDepth, AxisType.altViewIndex),
                [State.REPLAY] = new List<AxisType>
                {
                    AxisType.bscanViewDepth,
                    AxisType.bscanViewIndex,
                    AxisType.cscanViewIndex,
                    AxisType.cscanViewScan,
                    AxisType.sscanViewIndex,
                    AxisType.sscanViewScan,
                }
            };
        }

        private static IReadOnlyDictionary<State, ICollection<PaletteType>> GetZoomablePaletteTypes()
        {
            return new Dictionary<State, ICollection<PaletteType>>
            {
                [State.CONFIG] = EnumUtils.GetAllValues<PaletteType>(),
                [State.HISTORY] = EnumUtils.GetAllValues<PaletteType>(),
            };
        }
    }
}
