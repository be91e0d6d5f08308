/*
 * Creates cursors for display axes from layout cursor configurations grouped by axis type.
 * AddConfiguration stores configurations in lists keyed by axis type. TryCreate looks up the list
 * for the source axis's reference-axis type and requires exactly one entry whose Type equals the
 * requested usage. It then builds a Cursor whose colour follows the usage, whose line runs
 * perpendicular to the axis, and whose initial visibility is read from the showCursors delegate.
 * One overload binds the cursor to a numeric property. The other binds it to a position accessor
 * and disposes an owned accessor when the axis type is unknown or the usage match is missing or
 * ambiguous.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Position;

// ReSharper disable VirtualMemberCallInConstructor

namespace Minoza.Model.Layout.Factories
{
    internal class CursorFactory : ICursorFactory
    {
        #region Fields

        /// <summary>
        /// Lists are created on first use by GetCursorConfigurationList and never removed; one list
        /// may hold configurations for several usages.
        /// </summary>
        private readonly Dictionary<AxisType, List<LayoutCursor>> _availableConfigurations;

        /// <summary>
        /// Invoked once for every cursor created, so each cursor starts with the visibility current
        /// at its creation, not the value at factory construction.
        /// </summary>
        private readonly Func<bool> _showCursors;

        #endregion

        #region Constructors

        public CursorFactory(Func<bool> showCursors)
        {
            if (showCursors == null)
            {
                throw new ArgumentNullException("showCursors");
            }

            _showCursors = showCursors;

            _availableConfigurations = new Dictionary<AxisType, List<LayoutCursor>>();
        }

        #endregion

        #region ICursorFactory Members

        /// <summary>
        /// Appends without checking for duplicates: two configurations with the same Type under one
        /// axis type are accepted here, but a later TryCreate for that usage then throws
        /// InvalidOperationException.
        /// </summary>
        public void AddConfiguration(AxisType axisType, LayoutCursor configuration)
        {
            configuration.ThrowIfNull("configuration");

            GetCursorConfigurationList(axisType).Add(configuration);
        }

        /// <summary>
        /// Tries to create an opened cursor.
        /// </summary>
        /// <param name="usage">The usage type of the cursor</param>
        public bool TryCreate(IDisplayAxis sourceAxis, CursorUsage usage, INumericProperty<double> source, out IInternalCursor cursor)
        {
            // The key is the type of the display axis's reference axis, so display axes whose
            // reference axes share a type also share configurations.
            sourceAxis.ThrowIfNull("sourceAxis");
            AxisType axisType = sourceAxis.ReferenceAxis.Type;

            List<LayoutCursor> configuration;
            // An axis type with no registered configurations is a normal false result, not an
            // error.
            if (!_availableConfigurations.TryGetValue(axisType, out configuration))
            {
                cursor = null;
                return false;
            }
            Cursor resultCursor;
            // The private overload yields a concrete Cursor, which goes through a local because an
            // out argument must match the out parameter's type exactly (IInternalCursor).
            bool result = TryCreate(configuration, sourceAxis, usage, source, out resultCursor);
            cursor = resultCursor;
            return result;
        }

        /// <summary>
        /// When takeAccessorOwnership is true the factory takes charge of the accessor. On success
        /// the flag is forwarded to the Cursor constructor; on an unknown axis type, a missing
        /// usage or a duplicate usage, the accessor is disposed here before returning or throwing.
        /// </summary>
        public bool TryCreate(IDisplayAxis sourceAxis, CursorUsage usage, IPositionAccessor source,
                              bool takeAccessorOwnership, out IInternalCursor cursor)
        {
            // A null sourceAxis throws before any disposal, so the accessor is left undisposed in
            // that case.
            sourceAxis.ThrowIfNull("sourceAxis");
            AxisType axisType = sourceAxis.ReferenceAxis.Type;

            List<LayoutCursor> configuration;
            if (!_availableConfigurations.TryGetValue(axisType, out configuration))
            {
                DisposeSourceIfRequired(source, takeAccessorOwnership);
                cursor = null;
                return false;
            }
            Cursor resultCursor;
            bool result = TryCreate(configuration, sourceAxis, usage, source, takeAccessorOwnership, out resultCursor);
            cursor = resultCursor;
            return result;
        }

        #endregion

        /// <summary>
        /// Get-or-add: returns the stored list for the axis type, or creates, stores and returns an
        /// empty one, so AddConfiguration needs no separate registration step.
        /// </summary>
        private List<LayoutCursor> GetCursorConfigurationList(AxisType axisType)
        {
            List<LayoutCursor> configuration;
            if (_availableConfigurations.TryGetValue(axisType, out configuration))
            {
                return configuration;
            }

            configuration = new List<LayoutCursor>();
            _availableConfigurations.Add(axisType, configuration);
            return configuration;
        }

        private bool TryCreate(IEnumerable<LayoutCursor> configurations, IDisplayAxis sourceDisplayAxis,
                               CursorUsage usage, INumericProperty<double> source, out Cursor cursor)
        {
            // The filter is materialised so its matches can be counted. Zero matches gives false,
            // more than one throws, and exactly one builds a cursor. Example: configurations
            // [Cursor1, Cursor2] with usage Cursor2 give one match and a cursor; [Cursor1,
            // Cursor1] with usage Cursor1 throw.
            List<LayoutCursor> matchingConfigurations =
                configurations.Where(configuration => configuration.Type == usage).ToList();
            if (matchingConfigurations.Count == 0)
            {
                cursor = null;
                return false;
            }
            if (matchingConfigurations.Count > 1)
            {
                throw new InvalidOperationException("Unable to find a single matching configuration");
            }
            LayoutCursor configuration = matchingConfigurations.First();

            cursor = Create(configuration, sourceDisplayAxis, source);
            return true;
        }

        private bool TryCreate(IEnumerable<LayoutCursor> configurations, IDisplayAxis sourceDisplayAxis,
                               CursorUsage usage, IPositionAccessor source, bool takeAccessorOwnership,
                               out Cursor cursor)
        {
            List<LayoutCursor> matchingConfigurations =
                configurations.Where(configuration => configuration.Type == usage).ToList();
            if (matchingConfigurations.Count == 0)
            {
                DisposeSourceIfRequired(source, takeAccessorOwnership);
                cursor = null;
                return false;
            }
            if (matchingConfigurations.Count > 1)
            {
                // Disposal comes before the throw, so an owned accessor is released even though
                // the exception propagates.
                DisposeSourceIfRequired(source, takeAccessorOwnership);
                throw new InvalidOperationException("Unable to find a single matching configuration");
            }
            LayoutCursor configuration = matchingConfigurations.First();

            cursor = Create(configuration, sourceDisplayAxis, source, takeAccessorOwnership);
            return true;
        }

        /// <summary>
        /// Reads the display axis's current orientation Value and invokes showCursors now; the
        /// cursor is attached to the reference axis rather than the display axis.
        /// </summary>
        private Cursor Create(LayoutCursor configuration, IDisplayAxis sourceDisplayAxis, INumericProperty<double> source)
        {
            return CreateCursor(configuration.Type, sourceDisplayAxis.Orientation.Value,
                                sourceDisplayAxis.ReferenceAxis,
                                _showCursors.Invoke(), source);
        }

        private Cursor Create(LayoutCursor configuration, IDisplayAxis sourceDisplayAxis, IPositionAccessor source, bool takeAccessorOwnership)
        {
            return CreateCursor(configuration.Type, sourceDisplayAxis.Orientation.Value,
                                sourceDisplayAxis.ReferenceAxis,
                                _showCursors.Invoke(), source, takeAccessorOwnership);
        }

        /// <summary>
        /// Shared build steps: colour from usage, orientation turned perpendicular to the axis,
        /// label fixed at Before, then usage, line orientation and visibility set after
        /// construction.
        /// </summary>
        private static Cursor CreateCursor(CursorUsage usage, Orientation orientation, IAxis referenceAxis,
                                           bool isVisible, INumericProperty<double> source)
        {
            // Colour is resolved before the Cursor is built, so an unsupported usage throws
            // NotSupportedException before any cursor exists.
            Color topColor = GetColorFromCursorUsage(usage);
            Orientation cursorOrientation = AxisToCursorOrientation(orientation);
 
            var result = new Cursor(referenceAxis, LabelPosition.Before, topColor, source);
            SetProperties(result, usage, cursorOrientation, isVisible);

            return result;            
        }

        private static Cursor CreateCursor(CursorUsage usage, Orientation orientation, IAxis referenceAxis,
                                           bool isVisible, IPositionAccessor source, bool takeAccessorOwnership)
        {
            Color topColor = GetColorFromCursorUsage(usage);
            Orientation cursorOrientation = AxisToCursorOrientation(orientation);

            // Identical to the property overload except that the accessor and the ownership flag
            // are forwarded to the Cursor constructor unchanged.
            var result = new Cursor(referenceAxis, LabelPosition.Before, topColor, source, takeAccessorOwnership);
            SetProperties(result, usage, cursorOrientation, isVisible);

            return result;
        }

        private static void SetProperties(Cursor cursor, CursorUsage usage, Orientation orientation, bool isVisible)
        {
            cursor.Usage = usage;
            cursor.LineOrientation = orientation;
            // IsVisible is a property object; its Value is set and the object itself is kept.
            cursor.IsVisible.Value = isVisible;
        }

        /// <summary>
        /// Each of the three supported usages maps to one fixed colour; any other value, including
        /// an undefined enum value, throws NotSupportedException.
        /// </summary>
        private static Color GetColorFromCursorUsage(CursorUsage cursorUsage)
        {
            switch (cursorUsage)
            {
                case CursorUsage.Cursor1:
                    return UltrasoundColors.DataCursorColor;
                case CursorUsage.Cursor2:
                    return UltrasoundColors.MeasureCursorColor;
                case CursorUsage.Cursor3:
                    return UltrasoundColors.ReferenceCursorColor;
                default:
                    throw new NotSupportedException(string.Format("Invalid or unsupported cursor usage '{0}'.",
                                                                  cursorUsage));
            }
        }

        /// <summary>
        /// A cursor line runs across the axis it marks: a horizontal axis yields a vertical cursor
        /// line and a vertical axis a horizontal one; any other orientation throws.
        /// </summary>
        private static Orientation AxisToCursorOrientation(Orientation axisOrientation)
        {
            switch (axisOrientation)
            {
                case Orientation.Vertical:
                    return Orientation.Horizontal;
                case Orientation.Horizontal:
                    return Orientation.Vertical;
                default:
                    throw new NotSupportedException(string.Format("Invalid or unsupported axis orientation '{0}'.",
                                                                  axisOrientation));
            }
        }

        private static void DisposeSourceIfRequired(IDisposable source, bool mustDispose)
        {
            // Disposes only when ownership was handed over and the accessor is non-null; otherwise
            // the accessor is left untouched.
            if (mustDispose == false || source == null)
            {
                return;
            }

            source.Dispose();
        }
    }
}
