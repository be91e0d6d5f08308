/*
 * Builds an envelope-scan view from its layout descriptor. Unlike the other scan factories it
 * takes no zoom command and no cursor delegate. It creates its own null zoom command, shares it
 * between the display-axis factory and the scan, and forces the scan to use the current group.
 */
using System;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Disposition.Configuration;
using Minoza.Model.Layout.Disposition.Descriptors;
using Minoza.Model.Layout.Scans;
using Minoza.Model.UltrasoundTechnology.Zoom;

// ReSharper disable once CheckNamespace

namespace Minoza.Model.Layout.Factories
{
    internal static class EnvelopeScanFactory
    {
        public static EnvelopeScan Create(LayoutEnvelopeScanDescriptor scanDescriptor)
        {
            if (scanDescriptor == null)
            {
                throw new ArgumentNullException("scanDescriptor");
            }

            LayoutScanGraphicConfiguration configuration = scanDescriptor.GraphicConfiguration;
            var axisConfigureation = configuration.AxesConfiguration;
            // ThrowOnSet is switched on for this instance, which the axis factory and the scan
            // share.
            var nullZoomCommand = new NullZoomCommand {ThrowOnSet = true};
            // This overload takes no palette arguments, and no cursor factory is built for this
            // scan.
            var displayAxisFactory =
                DisplayAxisFactoryCreator.CreateDisplayAxisFactory(axisConfigureation, configuration.RotationAngle, nullZoomCommand);

            // UseCurrentGroup is always true and no group id is copied; only the two indicator
            // flags come from the descriptor, each set on the existing property object's Value.
            var result =
                new EnvelopeScan(displayAxisFactory, nullZoomCommand)
                {
                    UseCurrentGroup = true,
                    AreReferenceAmplitudeIndicatorsVisible = { Value = scanDescriptor.ShowReferenceAmplitudeIndicators },
                    ArePositionIndicatorsVisible = { Value = scanDescriptor.ShowPositionIndicators },
                };


            return result;
        }
    }
}
