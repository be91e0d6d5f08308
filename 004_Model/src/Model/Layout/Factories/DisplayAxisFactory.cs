/*
 * Builds display axes for scan views from configurations registered beforehand. Callers first
 * register at most one LayoutAxisConfiguration per AxisType and one palette setting per
 * PaletteType, each paired with the scan rotation angle, and every public Create call then throws
 * ArgumentException for an unregistered type. Each build creates an Axis, wraps it in an AxisZoom
 * or ScalableAxisZoom keyed by a ZoomPanIdentifier from group id and type, and puts it in a
 * DisplayAxis holding one DisplayAxisElement. That element is then filled with ruler, zoom bar,
 * palette bar and gate-indicator flag. Connected axes use the constructor's zoom command, while
 * disconnected ones use a fixed group id and the separate disconnected command.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Disposition.Configuration;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.Layout.Utils;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Factories
{
    internal class DisplayAxisFactory : IDisplayAxisFactory
    {
		/// <summary>
		/// Fixed group id that every disconnected axis or palette puts into its ZoomPanIdentifier
		/// in place of a caller's reference group id.
		/// </summary>
		private const uint DisconnectedGroupId = uint.MaxValue;

        /// <summary>
        /// Registered settings per axis type; EnsureTypeIsNotAlreadyPresent runs before Add, so a
        /// duplicate gives an ArgumentException whose message names the type.
        /// </summary>
        private readonly Dictionary<AxisType, AxisSettings> _availableAxisTypeConfigurations;
        /// <summary>
        /// Palette registrations are independent of axis registrations, so a palette can be created
        /// even when the axis type it maps to has no axis configuration.
        /// </summary>
        private readonly Dictionary<PaletteType, PaletteSettings> _availablePaletteTypeConfigurations;

        /// <summary>
        /// Given to every AxisZoom built by the connected Create and CreateScalable overloads;
        /// _disconnectedZoomCommand is used only by the CreateDisconnected overloads.
        /// </summary>
        private readonly IZoomCommand _zoomCommand;
        private readonly IZoomCommand _disconnectedZoomCommand;

        /// <summary>
        /// Chains to the two-argument constructor, so disconnected axes get a NullZoomCommand with
        /// ThrowOnSet set to true.
        /// </summary>
        public DisplayAxisFactory(IZoomCommand zoomCommand)
            : this(zoomCommand, new NullZoomCommand {ThrowOnSet = true})
        {
        }

        public DisplayAxisFactory(IZoomCommand zoomCommand, IZoomCommand disconnectedZoomCommand)
        {
            zoomCommand.ThrowIfNull("zoomCommand");
            disconnectedZoomCommand.ThrowIfNull("disconnectedZoomCommand");

            _zoomCommand = zoomCommand;
            _disconnectedZoomCommand = disconnectedZoomCommand;

            _availableAxisTypeConfigurations = new Dictionary<AxisType, AxisSettings>();
            _availablePaletteTypeConfigurations = new Dictionary<PaletteType, PaletteSettings>();
        }

        /// <summary>
        /// Registers the configuration under its own Type together with the rotation angle of its
        /// scan; a second call for the same type throws ArgumentException and leaves the first
        /// entry in place.
        /// </summary>
        public void AddAxisConfiguration(LayoutAxisConfiguration axisConfiguration, double scanRotationAngle)
        {
            axisConfiguration.ThrowIfNull("axisConfiguration");

            AxisType axisType = axisConfiguration.Type;

            EnsureTypeIsNotAlreadyPresent(axisType);

            var settings = new AxisSettings(axisConfiguration, scanRotationAngle);

            _availableAxisTypeConfigurations.Add(axisType, settings);
        }

        /// <summary>
        /// Registers a palette's orientation and zoomability only; its axis type and unit are
        /// chosen later by GetPaletteAxisType and GetPaletteAxisUnit, not by configuration.
        /// </summary>
        public void AddPaletteConfiguration(PaletteType paletteType, Orientation orientation, bool isZoomable, 
            double scanRotationAngle)
        {
            EnsureTypeIsNotAlreadyPresent(paletteType);

            var settings = new PaletteSettings(orientation, isZoomable, scanRotationAngle);

            _availablePaletteTypeConfigurations.Add(paletteType, settings);
        }

        /// <summary>
        /// Builds a connected data axis laid out by its registered orientation and direction, with
        /// the zoom identified by referenceGroupId and type.
        /// </summary>
        public IInternalDisplayAxis Create(AxisType type, uint referenceGroupId, IReadOnlyZoomPan referenceZoomPan)
        {
            EnsureTypeIsAvailable(type);

            var zoomPanIdentifier = ZoomPanIdentifier.Create(referenceGroupId, type);

            return Create(type, referenceZoomPan, zoomPanIdentifier, _zoomCommand);
        }

        /// <summary>
        /// Same as the three-argument Create except that the caller's orientation replaces the
        /// configured AxisOrientation and Direction. Horizontal gives Direction.Right and any other
        /// value Direction.Down, and the dock side is derived from that orientation; a value that
        /// is neither Horizontal nor Vertical throws in GetDockPositionFromAxisOrientation.
        /// </summary>
        public IInternalDisplayAxis Create(AxisType type, uint referenceGroupId, IReadOnlyZoomPan referenceZoomPan,
            Orientation orientation)
        {
            EnsureTypeIsAvailable(type);

            ZoomPanIdentifier zoomPanIdentifier = ZoomPanIdentifier.Create(referenceGroupId, type);

            AxisSettings settings = _availableAxisTypeConfigurations[type];
            LayoutAxisConfiguration conf = settings.AxisConfiguration;

            var axis = new Axis(type, conf.Unit);
            AxisZoom axisZoom = CreateAxisZoom(axis, referenceZoomPan, zoomPanIdentifier, _zoomCommand);

            Direction direction = orientation == Orientation.Horizontal ? Direction.Right : Direction.Down;
            DisplayAxis displayAxis = CreateDataDisplayAxis(axis, axisZoom, orientation, direction, settings.ScanRotationAngle);

            bool zoomVisibility = conf.Zoom.Show;
            AddElements(displayAxis, conf.ShowRuler, zoomVisibility, false, conf.ShowGateIndicators);

            return displayAxis;
        }

        /// <summary>
        /// Builds an axis tied to no group: it gets its own ZoomPan and DisconnectedGroupId, and
        /// zoom requests go to the disconnected command.
        /// </summary>
        public IInternalDisplayAxis CreateDisconnected(AxisType type)
        {
            EnsureTypeIsAvailable(type);

            // A new ZoomPan is made on each call, so two disconnected axes never hold the same
            // zoom-pan object.
            var zoomPan = new ZoomPan(1.0, 0.5, false);

            var zoomPanIdentifier = ZoomPanIdentifier.Create(DisconnectedGroupId, type);

            return Create(type, zoomPan, zoomPanIdentifier, _disconnectedZoomCommand);
        }

        /// <summary>
        /// Same checks and identifier as Create; scalingAxisSource is handed without a check to
        /// ScalableAxisZoom alongside the new axis.
        /// </summary>
        public IInternalDisplayAxis CreateScalable(AxisType axisType, uint referenceGroupId, IReadOnlyZoomPan referenceZoomPan, IAxis scalingAxisSource)
        {
            EnsureTypeIsAvailable(axisType);

            var zoomPanIdentifier = ZoomPanIdentifier.Create(referenceGroupId, axisType);

            return CreateScalable(axisType, referenceZoomPan, zoomPanIdentifier, _zoomCommand, scalingAxisSource);
        }

        /// <summary>
        /// Builds a connected palette axis whose axis type and unit come from the palette type; for
        /// amplitude, uncertainty and distance palettes its start and range are bound to
        /// referencePaletteState.
        /// </summary>
        public IInternalDisplayAxis Create(PaletteType type, uint referenceGroupId, IPalettesState referencePaletteState, IReadOnlyZoomPan referenceZoomPan)
        {
            EnsureTypeIsAvailable(type); 
            
            var zoomPanIdentifier = ZoomPanIdentifier.Create(referenceGroupId, type);

            return Create(type, referencePaletteState, referenceZoomPan, zoomPanIdentifier, _zoomCommand);
        }

        /// <summary>
        /// Passes a null palette state, so BindAxis returns at once and the palette axis stays
        /// unbound.
        /// </summary>
        public IInternalDisplayAxis CreateDisconnected(PaletteType type)
        {
            EnsureTypeIsAvailable(type);

            var zoomPan = new ZoomPan(1.0, 0.5, false);

            var zoomPanIdentifier = ZoomPanIdentifier.Create(DisconnectedGroupId, type);

            return Create(type, null, zoomPan, zoomPanIdentifier, _disconnectedZoomCommand);
        }

        private void EnsureTypeIsNotAlreadyPresent(AxisType type)
        {
            EnsureKeyNotPresent(_availableAxisTypeConfigurations, type);
        }

        private void EnsureTypeIsNotAlreadyPresent(PaletteType type)
        {
            EnsureKeyNotPresent(_availablePaletteTypeConfigurations, type);
        }

        /// <summary>
        /// Shared by both registration paths; string.Format puts the key's text into the message.
        /// </summary>
        private static void EnsureKeyNotPresent<TKey, TValue>(IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary.ContainsKey(key))
            {
                throw new ArgumentException(string.Format("Type ({0}) is already used.", key));
            }
        }

        private void EnsureTypeIsAvailable(AxisType type)
        {
            EnsureKeyPresent(_availableAxisTypeConfigurations, type);
        }

        private void EnsureTypeIsAvailable(PaletteType type)
        {
            EnsureKeyPresent(_availablePaletteTypeConfigurations, type);
        }

        /// <summary>
        /// Runs before any dictionary indexer in the public Create methods, so a missing type
        /// surfaces as ArgumentException naming the type instead of KeyNotFoundException.
        /// </summary>
        private static void EnsureKeyPresent<TKey, TValue>(IReadOnlyDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (!dictionary.ContainsKey(key))
            {
                throw new ArgumentException(string.Format("Requested type ({0}) is unavailable.", key));
            }
        }

        private static DisplayAxis CreateDataDisplayAxis(IInternalAxis referenceAxis, IInternalAxisZoom referenceZoom, Orientation orientation, Direction direction, double scanRotationAngle)
        {
            return CreateDisplayAxis(referenceAxis, referenceZoom, orientation, direction, false, scanRotationAngle);
        }

        /// <summary>
        /// Palette axes differ from data axes only in docking and direction: direction follows from
        /// orientation, and isForAPalette selects the opposite default dock side.
        /// </summary>
        private static DisplayAxis CreatePaletteDisplayAxis(IInternalAxis referenceAxis, IInternalAxisZoom referenceZoom, 
            Orientation orientation, double scanRotationAngle)
        {
            Direction paletteDirection = GetDefaultPaletteDirectionFromOrientation(orientation);
            return CreateDisplayAxis(referenceAxis, referenceZoom, orientation, paletteDirection, true, scanRotationAngle);
        }

        /// <summary>
        /// Horizontal palettes run Up and any other orientation Down, whereas a data axis built
        /// with an orientation override runs Right when horizontal.
        /// </summary>
        private static Direction GetDefaultPaletteDirectionFromOrientation(Orientation orientation)
        {
            return orientation == Orientation.Horizontal ? Direction.Up : Direction.Down;
        }

        /// <summary>
        /// Every display axis gets exactly one DisplayAxisElement at index 0, which AddElements
        /// later fills. The casts reach writable views of the DisplayAxis properties and throw
        /// InvalidCastException if those objects are of other types.
        /// </summary>
        private static DisplayAxis CreateDisplayAxis(IInternalAxis referenceAxis, IInternalAxisZoom referenceZoom,
            Orientation orientation, Direction direction, bool isForAPalette, double scanRotationAngle)
        {
            var displayAxis = new DisplayAxis(referenceAxis, referenceZoom);

            Orientation axisOrientation = orientation;

            ((IValueProperty<Direction>)displayAxis.Direction).Value = direction;
            ((IValueProperty<Orientation>)displayAxis.Orientation).Value = axisOrientation;

            DockPosition dockPosition = GetDockPositionFromAxisOrientation(axisOrientation, isForAPalette, scanRotationAngle);
            ((IValueProperty<DockPosition>)displayAxis.DockPosition).Value = dockPosition;

            var displayAxisElement = new DisplayAxisElement(0);
            ((ObservableList<DisplayAxisElement>)displayAxis.Elements).Add(displayAxisElement);

            return displayAxis;
        }

        /// <summary>
        /// Reads the element at index 0 added by CreateDisplayAxis, so it is meant only for axes
        /// built there. Ruler, zoom bar and palette bar are assigned only when their flag is true,
        /// so a false flag leaves the element's existing value; ShowGateIndicators is always
        /// overwritten.
        /// </summary>
        private static void AddElements(DisplayAxis displayAxis, bool showRuler, bool showZoomBar, bool showPaletteBar,
            bool showGateIndicators)
        {
            DisplayAxisElement displayAxisElement = ((ObservableList<DisplayAxisElement>)displayAxis.Elements)[0];

            IInternalAxis referenceAxis = displayAxis.InternalReferenceAxis;
            IInternalAxisZoom referenceZoom = displayAxis.InternalZoom;

            if (showRuler)
            {
                displayAxisElement.Ruler = CreateRuler(referenceAxis, referenceZoom);
            }

            if (showZoomBar)
            {
                displayAxisElement.ZoomBar = CreateZoomBar(referenceZoom);
            }

            if (showPaletteBar)
            {
                displayAxisElement.PaletteBar = CreatePaletteBar();
            }

            displayAxisElement.ShowGateIndicators = showGateIndicators;
        }

        /// <summary>
        /// Default dock side before rotation: horizontal data axes at Bottom and palettes at Top,
        /// vertical data axes at Left and palettes at Right. For example, a vertical palette in a
        /// scan rotated 180 degrees starts at Right and ends at Left.
        /// </summary>
        private static DockPosition GetDockPositionFromAxisOrientation(Orientation orientation, bool isPaletteBar, double scanRotationAngle)
        {
            switch (orientation)
            {
                case Orientation.Horizontal:
                    return RotateDockPosition(isPaletteBar ? DockPosition.Top : DockPosition.Bottom, scanRotationAngle);
                case Orientation.Vertical:
                    return RotateDockPosition(isPaletteBar ? DockPosition.Right : DockPosition.Left, scanRotationAngle);
                default:
                    throw new NotSupportedException(string.Format("Invalid or unsupported orientation '{0}'.", orientation));
            }
        }

        /// <summary>
        /// Only angles approximately equal to 90, 180 or 270 change the result; any other angle,
        /// including 0 or 360, returns the input. At 90 only Left and Right swap, at 270 only Top
        /// and Bottom swap, and at 180 both pairs swap. For example, a horizontal data axis at
        /// Bottom in a scan rotated 270 degrees docks at Top.
        /// </summary>
        private static DockPosition RotateDockPosition(DockPosition dockPosition, double scanRotationAngle)
        {
            if (Comparison.AreApproximatelyEqual(scanRotationAngle, 90.0))
            {
                switch (dockPosition)
                {
                    case DockPosition.Left:
                        return DockPosition.Right;
                    case DockPosition.Right:
                        return DockPosition.Left;
                    case DockPosition.Top:
                    case DockPosition.Bottom:
                        return dockPosition;
                    default:
                        throw new NotSupportedException(string.Format("Invalid or unsupported dock position '{0}'.", dockPosition));
                }
            }
            if (Comparison.AreApproximatelyEqual(scanRotationAngle, 180.0))
            {
                switch (dockPosition)
                {
                    case DockPosition.Left:
                        return DockPosition.Right;
                    case DockPosition.Right:
                        return DockPosition.Left;
                    case DockPosition.Bottom:
                        return DockPosition.Top;
                    case DockPosition.Top:
                        return DockPosition.Bottom;
                    default:
                        throw new NotSupportedException(string.Format("Invalid or unsupported dock position '{0}'.", dockPosition));
                }
            }
            if (Comparison.AreApproximatelyEqual(scanRotationAngle, 270.0))
            {
                switch (dockPosition)
                {
                    case DockPosition.Left:
                    case DockPosition.Right:
                        return dockPosition;
                    case DockPosition.Bottom:
                        return DockPosition.Top;
                    case DockPosition.Top:
                        return DockPosition.Bottom;
                    default:
                        throw new NotSupportedException(string.Format("Invalid or unsupported dock position '{0}'.", dockPosition));
                }
            }
            return dockPosition;
        }

        /// <summary>
        /// Distance palettes use AxisDistance and the other four listed palettes AxisAmplitude; any
        /// other value throws NotSupportedException.
        /// </summary>
        public static AxisType GetPaletteAxisType(PaletteType paletteType)
        {
            switch (paletteType)
            {
                case PaletteType.PaletteAmplitude:
                case PaletteType.PaletteUncertainty:
                case PaletteType.PaletteSpecific:
                case PaletteType.PaletteCustom:
                    return AxisType.AxisAmplitude;
                case PaletteType.PaletteDistance:
                    return AxisType.AxisDistance;
                default:
                    throw new NotSupportedException(string.Format("Invalid or unsupported palette type '{0}'.", paletteType));
            }
        }

        /// <summary>
        /// Specific palettes use decibels, distance palettes the distance unit read from
        /// Units.Instance when the axis is built, and the rest percent.
        /// </summary>
        public static UnitType GetPaletteAxisUnit(PaletteType paletteType)
        {
            switch (paletteType)
            {
                case PaletteType.PaletteAmplitude:
                case PaletteType.PaletteUncertainty:
                case PaletteType.PaletteCustom:
                    return UnitType.Percent;
                case PaletteType.PaletteSpecific:
                    return UnitType.Decibel;
                case PaletteType.PaletteDistance:
                    return Units.Instance.DistanceUnitType.Value;
                default:
                    throw new NotSupportedException(string.Format("Invalid or unsupported palette type '{0}'.", paletteType));
            }
        }

        /// <summary>
        /// Colours are looked up by axis type with UltrasoundCorrectionType.None, so every ruler of
        /// one axis type gets the same colour set.
        /// </summary>
        private static Ruler CreateRuler(IAxis referenceAxis, IAxisZoom referenceZoom)
        {
            var ruler = new Ruler(referenceAxis, referenceZoom);

            RulerColorSet rulerColorSet = ColorUtils.GetRulerColorSet(referenceAxis.Type,
                UltrasoundCorrectionType.None);

            ruler.Color.Value = rulerColorSet.Color;
            ruler.TextColor.Value = rulerColorSet.TextColor;

            return ruler;
        }

        private static AxisZoom CreateAxisZoom(IAxis referenceAxis, IReadOnlyZoomPan referenceZoomPan,
            ZoomPanIdentifier referenceIdentifier, IZoomCommand zoomCommand)
        {
            return new AxisZoom(referenceAxis, referenceZoomPan, referenceIdentifier, zoomCommand);
        }

        private static ZoomBar CreateZoomBar(IAxisZoom referenceZoom)
        {
            return new ZoomBar(referenceZoom);
        }

        private static PaletteBar CreatePaletteBar()
        {
            return new PaletteBar();
        }

        /// <summary>
        /// Shared build path for connected and disconnected data axes. Orientation and direction
        /// come from the registered configuration, and the ruler, zoom bar and gate-indicator flags
        /// from its show settings; the palette bar is always off.
        /// </summary>
        private IInternalDisplayAxis Create(AxisType type, IReadOnlyZoomPan referenceZoomPan, ZoomPanIdentifier zoomPanIdentifier, IZoomCommand zoomCommand)
        {
            AxisSettings settings = _availableAxisTypeConfigurations[type];
            LayoutAxisConfiguration conf = settings.AxisConfiguration;

            var axis = new Axis(type, conf.Unit);
            AxisZoom axisZoom = CreateAxisZoom(axis, referenceZoomPan, zoomPanIdentifier, zoomCommand);

            DisplayAxis displayAxis = CreateDataDisplayAxis(axis, axisZoom, conf.AxisOrientation, conf.Direction,
                settings.ScanRotationAngle);

            bool zoomVisibility = conf.Zoom.Show;
            AddElements(displayAxis, conf.ShowRuler, zoomVisibility, false, conf.ShowGateIndicators);
            
            return displayAxis;
        }

        /// <summary>
        /// Same steps as the data-axis Create, with a ScalableAxisZoom that also receives
        /// scalingAxis in place of AxisZoom.
        /// </summary>
        private IInternalDisplayAxis CreateScalable(AxisType type, IReadOnlyZoomPan referenceZoomPan, ZoomPanIdentifier zoomPanIdentifier,
            IZoomCommand zoomCommand, IAxis scalingAxis)
        {
            AxisSettings settings = _availableAxisTypeConfigurations[type];
            LayoutAxisConfiguration conf = settings.AxisConfiguration;

            var axis = new Axis(type, conf.Unit);
            var axisZoom = new ScalableAxisZoom(axis, scalingAxis, referenceZoomPan, zoomPanIdentifier, zoomCommand);

            DisplayAxis displayAxis = CreateDataDisplayAxis(axis, axisZoom, conf.AxisOrientation, conf.Direction,
                settings.ScanRotationAngle);

            bool zoomVisibility = conf.Zoom.Show;
            AddElements(displayAxis, conf.ShowRuler, zoomVisibility, false, conf.ShowGateIndicators);

            return displayAxis;
        }

        /// <summary>
        /// The axis is bound to the palette state before its zoom is built. Ruler, palette bar and
        /// gate indicators are always on, and only the zoom bar follows the registered IsZoomable
        /// flag.
        /// </summary>
        private IInternalDisplayAxis Create(PaletteType type, IPalettesState referencePaletteState, IReadOnlyZoomPan referenceZoomPan, ZoomPanIdentifier zoomPanIdentifier, IZoomCommand zoomCommand)
        {
            AxisType axisType = GetPaletteAxisType(type);
            UnitType axisUnitType = GetPaletteAxisUnit(type);

            var axis = new Axis(axisType, axisUnitType);
            BindAxis(axis, type, referencePaletteState);

            AxisZoom axisZoom = CreateAxisZoom(axis, referenceZoomPan, zoomPanIdentifier, zoomCommand);

            PaletteSettings settings = _availablePaletteTypeConfigurations[type];
            DisplayAxis displayAxis = CreatePaletteDisplayAxis(axis, axisZoom, settings.Orientation, settings.ScanRotationAngle);

            bool zoomVisibility = settings.IsZoomable;
            AddElements(displayAxis, true, zoomVisibility, true, true);

            return displayAxis;
        }

        /// <summary>
        /// Amplitude and uncertainty palettes share the amplitude start and range, and distance
        /// palettes use the distance pair; specific and custom palettes, and any call with a null
        /// state, leave the axis unbound.
        /// </summary>
        private static void BindAxis(Axis axis, PaletteType type, IPalettesState referencePaletteState)
        {
            if (referencePaletteState == null)
                return;

            if (type == PaletteType.PaletteAmplitude || type == PaletteType.PaletteUncertainty)
            {
                axis.BindAll(referencePaletteState.AmplitudePaletteStart, referencePaletteState.AmplitudePaletteRange);
            }
            else if (type == PaletteType.PaletteDistance)
            {
                axis.BindAll(referencePaletteState.DistancePaletteStart, referencePaletteState.DistancePaletteRange);
            }
        }

        /// <summary>
        /// Read-only pair stored per registered axis type; the rotation angle captured at
        /// registration decides the dock side of every axis later built for that type.
        /// </summary>
        private class AxisSettings
        {
            public LayoutAxisConfiguration AxisConfiguration { get; }
            public double ScanRotationAngle { get; }

            public AxisSettings(LayoutAxisConfiguration axisConfiguration, double scanRotationAngle)
            {
                AxisConfiguration = axisConfiguration;
                ScanRotationAngle = scanRotationAngle;
            }
        }

        /// <summary>
        /// Read-only palette registration data: orientation sets direction and dock side,
        /// IsZoomable sets the zoom bar, and the rotation angle goes to RotateDockPosition.
        /// </summary>
        private class PaletteSettings
        {
            public Orientation Orientation { get; }
            public bool IsZoomable { get; }
            public double ScanRotationAngle { get; }

            public PaletteSettings(Orientation orientation, bool isZoomable, double scanRotationAngle)
            {
                Orientation = orientation;
                IsZoomable = isZoomable;
                ScanRotationAngle = scanRotationAngle;
            }
        }
    }
}
