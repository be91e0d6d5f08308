/*
 * Applies zoom, pan and reset requests to zooms that IZoomPanProvider resolves by identifier, or
 * to its whole listings: all zooms, data-axis zooms or palette zooms. SetZoom and SetPan use the
 * provider's result directly. SetZoomAndPan and ResetZoomAndPan do nothing when the provider
 * returns null. Resets skip non-zoomable zooms, while the setters leave the zoomable check to the
 * zoom itself.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Extensions;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal sealed class ZoomCommand : IZoomCommand
    {
        private readonly IZoomPanProvider _zoomPanProvider;

        public ZoomCommand(IZoomPanProvider zoomPanProvider)
        {
            zoomPanProvider.ThrowIfNull(nameof(zoomPanProvider));

            _zoomPanProvider = zoomPanProvider;
        }

        public void SetZoom(ZoomPanIdentifier identifier, double factor)
        {
            _zoomPanProvider.Get(identifier).SetZoomFactor(factor);
        }

        public void SetPan(ZoomPanIdentifier identifier, double factor)
        {
            _zoomPanProvider.Get(identifier).SetPanFactor(factor);
        }

        public void SetZoomAndPan(ZoomPanIdentifier identifier, double zoomFactor, double panFactor)
        {
            // A null result makes this a no-op. A ZoomPan that is not zoomable throws
            // InvalidOperationException.
            _zoomPanProvider.Get(identifier)?.SetZoomAndPanFactors(zoomFactor, panFactor);
        }

        public void ResetZoomAndPan(ZoomPanIdentifier identifier)
        {
            IZoomPan zoomPan = _zoomPanProvider.Get(identifier);
            // Non-zoomable zooms are skipped because ZoomPan.Reset throws for them.
            if (zoomPan == null || !zoomPan.IsZoomable.Value)
            {
                return;
            }
            zoomPan.Reset();
        }

        public void SetZoomAndPan(ZoomPanCommandArguments arguments)
        {
            SetZoomAndPan(arguments.Identifier, arguments.ZoomFactor, arguments.PanFactor);
        }

        public void SetMultipleZoomAndPan(IEnumerable<ZoomPanCommandArguments> argumentsCollection)
        {
            if (argumentsCollection == null)
            {
                throw new ArgumentNullException(nameof(argumentsCollection));
            }

            // If one entry throws, the loop stops there, and the entries before it stay applied.
            foreach (ZoomPanCommandArguments arguments in argumentsCollection)
            {
                SetZoomAndPan(arguments);
            }
        }

        public void ResetMultipleZoomAndPan(IEnumerable<ZoomPanIdentifier> identifiers)
        {
            if (identifiers == null)
            {
                throw new ArgumentNullException(nameof(identifiers));
            }

            foreach (ZoomPanIdentifier identifier in identifiers)
            {
                ResetZoomAndPan(identifier);
            }
        }

        public void ResetAllZoomAndPan()
        {
            // GetAll covers the linked zooms, the external Scan and Index zooms, and the group
            // zooms for the remaining axis types and all palettes.
            foreach (IZoomPan zoomPan in _zoomPanProvider.GetAll())
            {
                if (zoomPan.IsZoomable.Value)
                {
                    zoomPan.Reset();
                }
            }
        }

        public void ResetAllDataZoomAndPan()
        {
            foreach (IZoomPan zoomPan in _zoomPanProvider.GetAllDataZoomPan())
            {
                if (zoomPan.IsZoomable.Value)
                {
                    zoomPan.Reset();
                }
            }
        }

        public void ResetAllPaletteZoomAndPan()
        {
            foreach (IZoomPan zoomPan in _zoomPanProvider.GetAllPaletteZoomPan())
            {
                if (zoomPan.IsZoomable.Value)
                {
                    zoomPan.Reset();
                }
            }
        }
    }
}
