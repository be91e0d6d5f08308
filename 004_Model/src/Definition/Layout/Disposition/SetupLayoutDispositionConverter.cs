/*
 * Turns a setup layout disposition into a LayoutRoot tree by walking its split nodes and scan
 * leaves. Convert uses the disposition's single Scan as the root when there is one, and otherwise
 * converts the Split tree recursively. For each scan leaf, one descriptor is picked by testing
 * typed descriptor slots in a fixed priority order. Each per-type converter builds the target
 * descriptor, copies identity and data-source fields through the matching WriteScanDescriptor
 * overload, and then copies rotation, axes, zoom and cursors into the target's existing
 * GraphicConfiguration. The class keeps no state and every helper is static, so a single instance
 * can convert any number of dispositions.
 */
using System;
using BaseUtil.Net.Unit;
using Minoza.Model.File;
using Minoza.Model.Layout.Disposition.Configuration;
using Minoza.Model.Layout.Disposition.Descriptors;
using Minoza.Model.Setup.Layout;
using Minoza.Model.Setup.Layout.NodeDefinitions;
using AxisConfiguration = Minoza.Model.Layout.Disposition.Configuration.LayoutAxisConfiguration;
using SetupDescriptors = Minoza.Model.Setup.Layout.Scan.Descriptors;

namespace Minoza.Model.Layout.Disposition
{
    /// <summary>
    /// Converts setup-side layout definitions into the model-side layout tree, one disposition per
    /// call.
    /// </summary>
    public class SetupLayoutDispositionConverter
    {
        /// <summary>
        /// Builds a new root that carries the layout id and debug name, then attaches either a
        /// single area or a split tree. When Scan is set it wins and Split is not read at all. Only
        /// when Scan is null does the Split tree become the root.
        /// </summary>
        public LayoutRoot Convert(LayoutDisposition setupDisposition)
        {
            var legacyPresentation = new LayoutRoot
            {
                LayoutId = setupDisposition.LayoutID,
                DebugName = setupDisposition.DebugName
            };

            if (setupDisposition.Scan == null)
            {
                legacyPresentation.Root = ConvertSplit(setupDisposition.Split);
            }
            else
            {
                legacyPresentation.Root = ConvertArea(setupDisposition.Scan);
            }

            return legacyPresentation;
        }

        /// <summary>
        /// Recursively converts a split and its subtree. The result's ChildNodes holds every
        /// converted splitter child first and then every converted scan child. The order of the
        /// output children therefore comes from this concatenation and not from any position stored
        /// in the source.
        /// </summary>
        private static LayoutSplit ConvertSplit(LayoutItemDispositionSplit setupSplit)
        {
            var split = new LayoutSplit
            {
                Orientation = setupSplit.Orientation.Convert(),
                Height = ConvertDimension(setupSplit.Height),
                Width = ConvertDimension(setupSplit.Width)
            };

            // Nested splits recurse through this same method, so the depth of the output tree
            // matches the depth of the source tree.
            foreach (var setupChildNode in setupSplit.SplitterChildNodes)
            {
                split.ChildNodes.Add(ConvertSplit(setupChildNode));
            }

            // Scan children are leaves and go through ConvertArea, which never recurses.
            foreach (var setupChildNode in setupSplit.ScanChildNodes)
            {
                split.ChildNodes.Add(ConvertArea(setupChildNode));
            }

            return split;
        }

        /// <summary>
        /// Builds a leaf area from a scan item. A missing height or width becomes Dimension.Fill
        /// through ConvertDimension, and the descriptor is chosen by ConvertScanDescriptor.
        /// </summary>
        private static LayoutArea ConvertArea(LayoutItemDispositionScan setupScan)
        {
            return new LayoutArea
            {
                Selected = setupScan.Selected,
                Height = ConvertDimension(setupScan.Height),
                Width = ConvertDimension(setupScan.Width),
                ScanDescriptor = ConvertScanDescriptor(setupScan)
            };
        }

        /// <summary>
        /// Returns the descriptor for the first non-null slot, tested in this order: A, C, S, B,
        /// scan plan, envelope, end, TFM end, TFM scrolling, TFM A-scan. If a setup scan fills
        /// several slots, only the first one in this order is converted and the rest are ignored.
        /// For example, an item with both C and B descriptors becomes a C-scan.
        /// </summary>
        private static LayoutScanDescriptor ConvertScanDescriptor(LayoutItemDispositionScan setupScan)
        {
            if (setupScan.AScanDescriptor != null)
            {
                return ConvertAScanDescriptor(setupScan.AScanDescriptor);
            }

            if (setupScan.CScanDescriptor != null)
            {
                return ConvertCScanDescriptor(setupScan.CScanDescriptor);
            }

            if (setupScan.SScanDescriptor != null)
            {
                return ConvertSScanDescriptor(setupScan.SScanDescriptor);
            }

            if (setupScan.BScanDescriptor != null)
            {
                return ConvertBScanDescriptor(setupScan.BScanDescriptor);
            }

            if (setupScan.ScanPlanDescriptor != null)
            {
                return ConvertScanPlanDescriptor(setupScan.ScanPlanDescriptor);
            }

            if (setupScan.EnvelopeScanDescriptor != null)
            {
                return ConvertEnvelopeScanDescriptor(setupScan.EnvelopeScanDescriptor);
            }

            if (setupScan.EndScanDescriptor != null)
            {
                return ConvertEndScanDescriptor(setupScan.EndScanDescriptor);
            }

            if (setupScan.TotalFocusingMethodEndScanDescriptor != null)
            {
                return ConvertTotalFocusingMethodEndScanDescriptor(setupScan.TotalFocusingMethodEndScanDescriptor);
            }

            if (setupScan.TotalFocusingMethodScrollingScanDescriptor != null)
            {
                return ConvertTotalFocusingMethodScrollingScanDescriptor(
                    setupScan.TotalFocusingMethodScrollingScanDescriptor);
            }

            if (setupScan.TFMAscanDescriptor != null)
            {
                return ConvertTotalFocusingMethodAScanDescriptor(setupScan.TFMAscanDescriptor);
            }

            // If no typed slot is set, the item falls through to the custom converter with
            // whatever CustomScanDescriptor holds.
            return ConvertCustomScanDescriptor(setupScan.CustomScanDescriptor);
        }

        /// <summary>
        /// Copies the two indicator flags in the initializer, then the identity and data
        /// descriptor, then the graphic configuration.
        /// </summary>
        private static LayoutScanDescriptor ConvertEnvelopeScanDescriptor(
            SetupDescriptors.LayoutEnvelopeScanDescriptor setupScanEnvelopeScanDescriptor)
        {
            var scanDescriptor = new LayoutEnvelopeScanDescriptor
            {
                ShowReferenceAmplitudeIndicators = setupScanEnvelopeScanDescriptor.ShowReferenceAmplitudeIndicators,
                ShowPositionIndicators = setupScanEnvelopeScanDescriptor.ShowPositionIndicators
            };

            // The Envelope overload of WriteScanDescriptor is picked at compile time from the
            // static argument types. It reads the source property spelled ScanId rather than
            // ScanID.
            WriteScanDescriptor(scanDescriptor, setupScanEnvelopeScanDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration,
                setupScanEnvelopeScanDescriptor.GraphicConfig);

            return scanDescriptor;
        }

        /// <summary>
        /// An A-scan carries the most display flags of all descriptor types. All of them, including
        /// AmplitudeAxisRange, are copied as-is in the initializer before the shared identity and
        /// graphic steps.
        /// </summary>
        private static LayoutAScanDescriptor ConvertAScanDescriptor(SetupDescriptors.LayoutAScanDescriptor setupAScanDescriptor)
        {
            var scanDescriptor = new LayoutAScanDescriptor
            {
                AllowEnvelope = setupAScanDescriptor.AllowEnvelope,
                ShowReferenceAmplitudeIndicators = setupAScanDescriptor.ShowReferenceAmplitudeIndicators,
                ShowPositionIndicators = setupAScanDescriptor.ShowPositionIndicators,
                ShowTimeCorrectedGainCurve = setupAScanDescriptor.ShowTimeCorrectedGainCurve,
                ShowCurrentContext = setupAScanDescriptor.ShowCurrentContext,
                ShowPalette = setupAScanDescriptor.ShowPalette,
                Projected = setupAScanDescriptor.Projected,
                AmplitudeAxisRange = setupAScanDescriptor.AmplitudeAxisRange,
                ShowGainReferenceOverlay = setupAScanDescriptor.ShowGainReferenceOverlay
            };

            WriteScanDescriptor(scanDescriptor, setupAScanDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration, setupAScanDescriptor.GraphicConfig);

            return scanDescriptor;
        }

        private static LayoutBScanDescriptor ConvertBScanDescriptor(SetupDescriptors.LayoutBScanDescriptor setupBScanDescriptor)
        {
            // The palette type goes through its Convert extension to map the setup enum onto the
            // model enum. ShowPalette is copied directly.
            var scanDescriptor = new LayoutBScanDescriptor
            {
                ShowPalette = setupBScanDescriptor.ShowPalette,
                PaletteType = setupBScanDescriptor.PaletteType.Convert()
            };

            WriteScanDescriptor(scanDescriptor, setupBScanDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration, setupBScanDescriptor.GraphicConfig);

            return scanDescriptor;
        }

        private static LayoutCScanDescriptor ConvertCScanDescriptor(SetupDescriptors.LayoutCScanDescriptor setupCScanDescriptor)
        {
            // The C-scan starts empty because its WriteScanDescriptor overload also copies the
            // palette settings, the data source id and IsVertical.
            var scanDescriptor = new LayoutCScanDescriptor();

            WriteScanDescriptor(scanDescriptor, setupCScanDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration, setupCScanDescriptor.GraphicConfig);

            return scanDescriptor;
        }

        private static LayoutSScanDescriptor ConvertSScanDescriptor(SetupDescriptors.LayoutSScanDescriptor setupSScanDescriptor)
        {
            var scanDescriptor = new LayoutSScanDescriptor();

            WriteScanDescriptor(scanDescriptor, setupSScanDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration, setupSScanDescriptor.GraphicConfig);
            // The S-scan overload of WriteScanDescriptor does not touch the palette, so these two
            // settings are set here, after the shared steps.
            scanDescriptor.ShowPalette = setupSScanDescriptor.ShowPalette;
            scanDescriptor.PaletteType = setupSScanDescriptor.PaletteType.Convert();

            return scanDescriptor;
        }

        private static LayoutScanPlanDescriptor ConvertScanPlanDescriptor(SetupDescriptors.LayoutScanPlanDescriptor setupScanPlanDescriptor)
        {
            // The scan plan overload of WriteScanDescriptor copies only the id and name. The data
            // descriptor of the target is therefore left as constructed.
            var scanDescriptor = new LayoutScanPlanDescriptor();

            WriteScanDescriptor(scanDescriptor, setupScanPlanDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration,
                setupScanPlanDescriptor.GraphicConfiguration);
            // The three visualization toggles specific to scan plans are copied after the identity
            // and graphic configuration.
            scanDescriptor.DisplayProbesAndWedges = setupScanPlanDescriptor.DisplayProbesAndWedges;
            scanDescriptor.DisplayTimeOfFlightDiffractionVisualization =
                setupScanPlanDescriptor.DisplayTimeOfFlightDiffractionVisualization;
            scanDescriptor.DisplayFormationsVisualizations = setupScanPlanDescriptor.DisplayFormationsVisualizations;

            return scanDescriptor;
        }

        private static LayoutEndScanDescriptor ConvertEndScanDescriptor(SetupDescriptors.LayoutEndScanDescriptor setupEndScanDescriptor)
        {
            var scanDescriptor = new LayoutEndScanDescriptor();

            WriteScanDescriptor(scanDescriptor, setupEndScanDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration, setupEndScanDescriptor.GraphicConfiguration);
            scanDescriptor.ShowPalette = setupEndScanDescriptor.ShowPalette;
            scanDescriptor.PaletteType = setupEndScanDescriptor.PaletteType.Convert();

            return scanDescriptor;
        }

        private static LayoutTotalFocusingMethodEndScanDescriptor ConvertTotalFocusingMethodEndScanDescriptor(
            SetupDescriptors.LayoutTotalFocusingMethodEndScanDescriptor setupTotalFocusingMethodEndScanDescriptor)
        {
            // UseLegacyPipeline is passed to the constructor instead of being assigned afterwards.
            var scanDescriptor =
                new LayoutTotalFocusingMethodEndScanDescriptor(
                    setupTotalFocusingMethodEndScanDescriptor.UseLegacyPipeline);

            WriteScanDescriptor(scanDescriptor, setupTotalFocusingMethodEndScanDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration,
                setupTotalFocusingMethodEndScanDescriptor.GraphicConfig);
            scanDescriptor.ShowPalette = setupTotalFocusingMethodEndScanDescriptor.ShowPalette;
            scanDescriptor.PaletteType = setupTotalFocusingMethodEndScanDescriptor.PaletteType.Convert();

            return scanDescriptor;
        }

        private static LayoutTotalFocusingMethodScrollingScanDescriptor ConvertTotalFocusingMethodScrollingScanDescriptor(
            SetupDescriptors.LayoutTotalFocusingMethodScrollingScanDescriptor setupTotalFocusingMethodScrollingScanDescriptor)
        {
            // The constructor receives true only when the source projection type equals Cross, and
            // false for any other value. The matching WriteScanDescriptor overload then also sets
            // ProjectionType through Convert, so the target gets both the flag and the converted
            // enum.
            var scanDescriptor = new LayoutTotalFocusingMethodScrollingScanDescriptor(
                setupTotalFocusingMethodScrollingScanDescriptor.ProjectionType ==
                SetupDescriptors.TotalFocusingMethodProjectionType.Cross);

            WriteScanDescriptor(scanDescriptor, setupTotalFocusingMethodScrollingScanDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration,
                setupTotalFocusingMethodScrollingScanDescriptor.GraphicConfig);
            scanDescriptor.ShowPalette = setupTotalFocusingMethodScrollingScanDescriptor.ShowPalette;
            scanDescriptor.PaletteType = setupTotalFocusingMethodScrollingScanDescriptor.PaletteType.Convert();

            return scanDescriptor;
        }

        private static LayoutTotalFocusingMethodAScanDescriptor ConvertTotalFocusingMethodAScanDescriptor(
            SetupDescriptors.LayoutTFMAscanDescriptor setupDescriptor)
        {
            // The TFM A-scan descriptor has no flags of its own beyond identity, data and graphic
            // configuration.
            var scanDescriptor = new LayoutTotalFocusingMethodAScanDescriptor();

            WriteScanDescriptor(scanDescriptor, setupDescriptor);
            WriteScanGraphicConfiguration(scanDescriptor.GraphicConfiguration,
                setupDescriptor.GraphicConfig);

            return scanDescriptor;
        }

        /// <summary>
        /// A custom descriptor gets identity and a scan type but no graphic configuration, unlike
        /// every other descriptor type here.
        /// </summary>
        private static LayoutCustomScanDescriptor ConvertCustomScanDescriptor(
            SetupDescriptors.LayoutCustomScanDescriptor setupCustomScanDescriptor)
        {
            var scanDescriptor = new LayoutCustomScanDescriptor();

            WriteScanDescriptor(scanDescriptor, setupCustomScanDescriptor);

            return scanDescriptor;
        }

        /// <summary>
        /// Like most overloads below, this one copies ScanId and Name and then fills the target's
        /// existing DataDescriptor. The overload is chosen at compile time from the static types
        /// passed by each converter.
        /// </summary>
        private static void WriteScanDescriptor(LayoutAScanDescriptor scanDescriptor,
            SetupDescriptors.LayoutAScanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanID;
            scanDescriptor.Name = setupScanDescriptor.Name;

            WriteDataDescriptor(scanDescriptor.DataDescriptor, setupScanDescriptor.DataDescriptor);
        }

        /// <summary>
        /// The C-scan overload also carries the palette visibility and type, the data source id and
        /// the vertical flag, so ConvertCScanDescriptor has nothing more to set.
        /// </summary>
        private static void WriteScanDescriptor(LayoutCScanDescriptor scanDescriptor,
            SetupDescriptors.LayoutCScanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanID;
            scanDescriptor.Name = setupScanDescriptor.Name;
            scanDescriptor.ShowPalette = setupScanDescriptor.ShowPalette;
            scanDescriptor.DataSourceId = setupScanDescriptor.DataSourceId;
            scanDescriptor.PaletteType = setupScanDescriptor.PaletteType.Convert();
            scanDescriptor.IsVertical = setupScanDescriptor.IsVertical;

            WriteDataDescriptor(scanDescriptor.DataDescriptor, setupScanDescriptor.DataDescriptor);
        }

        private static void WriteScanDescriptor(LayoutBScanDescriptor scanDescriptor,
            SetupDescriptors.LayoutBScanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanID;
            scanDescriptor.Name = setupScanDescriptor.Name;

            WriteDataDescriptor(scanDescriptor.DataDescriptor, setupScanDescriptor.DataDescriptor);
        }

        private static void WriteScanDescriptor(LayoutSScanDescriptor scanDescriptor,
            SetupDescriptors.LayoutSScanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanID;
            scanDescriptor.Name = setupScanDescriptor.Name;

            WriteDataDescriptor(scanDescriptor.DataDescriptor, setupScanDescriptor.DataDescriptor);
        }

        private static void WriteScanDescriptor(
            LayoutTotalFocusingMethodEndScanDescriptor scanDescriptor,
            SetupDescriptors.LayoutTotalFocusingMethodEndScanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanID;
            scanDescriptor.Name = setupScanDescriptor.Name;

            WriteDataDescriptor(scanDescriptor.DataDescriptor, setupScanDescriptor.DataDescriptor);
        }

        /// <summary>
        /// This overload converts ProjectionType as well, on top of the bool the constructor
        /// already received.
        /// </summary>
        private static void WriteScanDescriptor(LayoutTotalFocusingMethodScrollingScanDescriptor scanDescriptor,
            SetupDescriptors.LayoutTotalFocusingMethodScrollingScanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanID;
            scanDescriptor.Name = setupScanDescriptor.Name;
            scanDescriptor.ProjectionType = setupScanDescriptor.ProjectionType.Convert();

            WriteDataDescriptor(scanDescriptor.DataDescriptor, setupScanDescriptor.DataDescriptor);
        }

        private static void WriteScanDescriptor(LayoutTotalFocusingMethodAScanDescriptor modelDescriptor,
            SetupDescriptors.LayoutTFMAscanDescriptor setupDescriptor)
        {
            modelDescriptor.ScanId = setupDescriptor.ScanID;
            modelDescriptor.Name = setupDescriptor.Name;

            WriteDataDescriptor(modelDescriptor.DataDescriptor, setupDescriptor.DataDescriptor);
        }

        /// <summary>
        /// Only the id and name are copied. No data descriptor is written for a scan plan.
        /// </summary>
        private static void WriteScanDescriptor(LayoutScanPlanDescriptor scanDescriptor,
            SetupDescriptors.LayoutScanPlanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanID;
            scanDescriptor.Name = setupScanDescriptor.Name;
        }

        private static void WriteScanDescriptor(LayoutEnvelopeScanDescriptor scanDescriptor,
            SetupDescriptors.LayoutEnvelopeScanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanId;
            scanDescriptor.Name = setupScanDescriptor.Name;

            WriteDataDescriptor(scanDescriptor.DataDescriptor, setupScanDescriptor.DataDescriptor);
        }

        /// <summary>
        /// Like the envelope overload, the source property read here is spelled ScanId.
        /// </summary>
        private static void WriteScanDescriptor(LayoutEndScanDescriptor scanDescriptor,
            SetupDescriptors.LayoutEndScanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanId;
            scanDescriptor.Name = setupScanDescriptor.Name;

            WriteDataDescriptor(scanDescriptor.DataDescriptor, setupScanDescriptor.DataDescriptor);
        }

        /// <summary>
        /// Type becomes MainNumerical when ShowReadings is true, and Main otherwise.
        /// </summary>
        private static void WriteScanDescriptor(LayoutCustomScanDescriptor scanDescriptor,
            SetupDescriptors.LayoutCustomScanDescriptor setupScanDescriptor)
        {
            scanDescriptor.ScanId = setupScanDescriptor.ScanID;
            scanDescriptor.Name = setupScanDescriptor.Name;
            scanDescriptor.Type = setupScanDescriptor.ShowReadings ? ScanType.MainNumerical : ScanType.Main;
        }

        /// <summary>
        /// Writes into the destination object already owned by the target descriptor instead of
        /// replacing it. With a null source the method returns at once and the destination keeps
        /// its constructed values.
        /// </summary>
        private static void WriteDataDescriptor(LayoutScanDataDescriptor destinationDataDescriptor,
            SetupDescriptors.LayoutScanDataDescriptor sourceDataDescriptor)
        {
            if (sourceDataDescriptor == null)
            {
                return;
            }

            destinationDataDescriptor.PatchId = sourceDataDescriptor.PatchId;
            destinationDataDescriptor.GroupId = sourceDataDescriptor.GroupId;
            destinationDataDescriptor.ContextId = sourceDataDescriptor.ContextId;
            destinationDataDescriptor.GateId = sourceDataDescriptor.GateId;
            // DataType needs enum conversion. The ids and the two group flags copy directly.
            destinationDataDescriptor.DataType = sourceDataDescriptor.DataType.Convert();
            destinationDataDescriptor.UseCurrentGroup = sourceDataDescriptor.UseCurrentGroup;
            destinationDataDescriptor.IsMultiGroup = sourceDataDescriptor.IsMultiGroup;
        }

        /// <summary>
        /// Copies the rotation angle and appends one converted axis per source axis to the existing
        /// AxesConfiguration list. The list is not cleared first, so axes already present stay in
        /// front of the new ones.
        /// </summary>
        private static void WriteScanGraphicConfiguration(LayoutScanGraphicConfiguration graphicConfiguration,
            Minoza.Model.Setup.Layout.Scan.Configuration.LayoutScanGraphicConfiguration setupGraphicConfiguration)
        {
            graphicConfiguration.RotationAngle = setupGraphicConfiguration.RotationAngle;

            foreach (var setupAxisConfiguration in setupGraphicConfiguration.AxesConfiguration)
            {
                graphicConfiguration.AxesConfiguration.Add(ConvertAxisConfiguration(setupAxisConfiguration));
            }
        }

        /// <summary>
        /// Orientation is converted first because the direction is derived from it together with
        /// the Invert flag. The nested Zoom initializer has no new, so it sets members on the Zoom
        /// object the new axis configuration already holds rather than creating one.
        /// </summary>
        private static Configuration.LayoutAxisConfiguration ConvertAxisConfiguration(
            Minoza.Model.Setup.Layout.Scan.Configuration.LayoutAxisConfiguration setupAxisConfiguration)
        {
            Orientation orientation = setupAxisConfiguration.AxisOrientation.Convert();
            Direction direction = GetDirectionFromOrientationAndInversion(orientation, setupAxisConfiguration.Invert);

            var axisConfiguration = new AxisConfiguration
            {
                Type = setupAxisConfiguration.Type.Convert(),
                AxisOrientation = orientation,
                Direction = direction,
                Unit = ChooseRightAxisUnitFromConfiguration(setupAxisConfiguration),
                ShowRuler = setupAxisConfiguration.ShowRuler,
                ShowGateIndicators = setupAxisConfiguration.ShowGateIndicators,
                Zoom =
                {
                    Enable = setupAxisConfiguration.Zoom.Enable,
                    Show = setupAxisConfiguration.Zoom.Show,
                    Start = setupAxisConfiguration.Zoom.Start,
                    Ratio = setupAxisConfiguration.Zoom.Ratio
                }
            };

            // Cursors keep their source order and are appended to the axis's existing Cursors
            // collection.
            foreach (LayoutItemCursor setupCursor in setupAxisConfiguration.Cursors)
            {
                axisConfiguration.Cursors.Add(ConvertCursor(setupCursor));
            }

            return axisConfiguration;
        }

        /// <summary>
        /// Maps orientation and inversion onto a direction. For Horizontal, false gives LeftToRight
        /// and true gives RightToLeft. Any other orientation is treated as vertical: false gives
        /// BottomToTop and true gives TopToBottom.
        /// </summary>
        private static Direction GetDirectionFromOrientationAndInversion(Orientation orientation, bool isInverted)
        {
            if (orientation == Orientation.Horizontal)
            {
                return isInverted ? Direction.RightToLeft : Direction.LeftToRight;
            }

            return isInverted ? Direction.TopToBottom : Direction.BottomToTop;
        }

        /// <summary>
        /// Picks the axis unit from the axis type alone: Distance gives Metre, Time gives
        /// Microsecond, and Cscan gives NoConversion. Any other type, including values added to the
        /// enum later, falls back to MilliMetre.
        /// </summary>
        private static UnitType ChooseRightAxisUnitFromConfiguration(
            Minoza.Model.Setup.Layout.Scan.Configuration.LayoutAxisConfiguration setupAxisConfiguration)
        {
            switch (setupAxisConfiguration.Type)
            {
                case Minoza.Model.Setup.Enums.AxisType.Distance:
                    return UnitType.Metre;
                case Minoza.Model.Setup.Enums.AxisType.Time:
                    return UnitType.Microsecond;
                case Minoza.Model.Setup.Enums.AxisType.Cscan:
                    return UnitType.NoConversion;
                default:
                    return UnitType.MilliMetre;
            }
        }

        /// <summary>
        /// The setup cursor's Value becomes the model cursor's Position, and its type goes through
        /// enum conversion.
        /// </summary>
        private static LayoutCursor ConvertCursor(LayoutItemCursor setupCursor)
        {
            return new LayoutCursor
            {
                Type = setupCursor.Type.Convert(),
                Show = setupCursor.Show,
                Position = setupCursor.Value
            };
        }

        /// <summary>
        /// A null dimension means fill the available space, so Dimension.Fill is returned.
        /// Otherwise the proportion is cast to float and the pixel limits and IsMultiLastNode are
        /// copied unchanged.
        /// </summary>
        private static Dimension ConvertDimension(LayoutItemDimension setupDimension)
        {
            if (setupDimension == null)
            {
                return Dimension.Fill;
            }

            return new Dimension
            {
                LayoutProportion = (float) setupDimension.LayoutProportion,
                MaximumPixels = setupDimension.MaximumPixels,
                MinimumPixels = setupDimension.MinimumPixels,
                IsMultiLastNode = setupDimension.IsMultiLastNode
            };
        }
    }
}
