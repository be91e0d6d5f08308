/*
 * A disposable configuration that exposes formation visualizations keyed by uint and a selectable
 * current context, group and probe solids. It also gives start and range for the depth, index and
 * scan axes, and a separate amplitude axis with palettes for the zone of influence.
 */
using System;
using Minoza.Model.Display;
using BtCollections = BaseUtil.Net.Collections;
using BtPresentation = BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Scans
{
    internal interface IScanPlanConfiguration : IScanConfiguration, IDisposable
    {
        BtCollections.IObservableReadOnlyDictionary<uint, IFormationVisualization> FormationVisualization { get; }

        // ultrasound
        BtPresentation.IChoiceProperty<Model.UltrasoundTechnology.IContext> CurrentContext { get; }
        BtPresentation.IChoiceProperty<Model.UltrasoundTechnology.IGroup> CurrentGroup { get; }

        Model.Specimen.ISpecimen Specimen { get; }

        // axes
        BtPresentation.INumericProperty<double> DepthAxisStart { get; }
        BtPresentation.INumericProperty<double> DepthAxisRange { get; }

        BtPresentation.INumericProperty<double> IndexAxisStart { get; }
        BtPresentation.INumericProperty<double> IndexAxisRange { get; }

        BtPresentation.INumericProperty<double> ScanAxisStart { get; }
        BtPresentation.INumericProperty<double> ScanAxisRange { get; }

        // group probe
		BtPresentation.IChoiceProperty<Model.Probe.IProbeSolids> ProbeSolidsSelector { get; }

        Model.Specimen.ScanOrientation ScanOrientation { get; }
        BtPresentation.IValueProperty<bool> IsGroupProbeVisualizationModeCurrent { get; }

        // TFM 
        BtPresentation.INumericProperty<double> TFMZoneOfInfluenceAmplitudeAxisStart { get; }
        BtPresentation.INumericProperty<double> TFMZoneOfInfluenceAmplitudeAxisRange { get; }
        /// <summary>
        /// These palettes are separate from the inherited Palettes and go with the
        /// zone-of-influence amplitude axis.
        /// </summary>
        Model.Display.Palette.IPalettes TFMZoneOfInfluenceAmplitudePalettes { get; }

        IPalettesState PalettesState { get; }

        /// <summary>
        /// Looks up a group by its uint identifier, returning a bool and giving the group through
        /// an out parameter.
        /// </summary>
        bool TryGetGroupByID(uint groupIdentifier, out Model.UltrasoundTechnology.IGroup group);
    }
}
