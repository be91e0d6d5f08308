/*
 * A zoom command that does nothing: every operation, resets included, only checks ThrowOnSet. With
 * ThrowOnSet false, its default, calls are silently ignored. With it true, any call throws
 * InvalidOperationException, so an unexpected zoom request becomes visible.
 */
using System;
using System.Collections.Generic;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal class NullZoomCommand : IZoomCommand
    {
        /// <summary>
        /// Defaults to false. When true, every command method throws.
        /// </summary>
        public bool ThrowOnSet
        {
            get;
            set;
        }

        public void ResetAllZoomAndPan()
        {
            EnsureCanZoomOrPan();
        }

        public void ResetAllDataZoomAndPan()
        {
            EnsureCanZoomOrPan();
        }

        public void ResetAllPaletteZoomAndPan()
        {
            EnsureCanZoomOrPan();
        }

        public void ResetMultipleZoomAndPan(IEnumerable<ZoomPanIdentifier> identifiers)
        {
            EnsureCanZoomOrPan();
        }

        public void ResetZoomAndPan(ZoomPanIdentifier identifier)
        {
            EnsureCanZoomOrPan();
        }

        public void SetMultipleZoomAndPan(IEnumerable<ZoomPanCommandArguments> argumentsCollection)
        {
            EnsureCanZoomOrPan();
        }

        public void SetPan(ZoomPanIdentifier identifier, double factor)
        {
            EnsureCanZoomOrPan();
        }

        public void SetZoom(ZoomPanIdentifier identifier, double factor)
        {
            EnsureCanZoomOrPan();
        }

        public void SetZoomAndPan(ZoomPanIdentifier identifier, double zoomFactor, double panFactor)
        {
            EnsureCanZoomOrPan();
        }

        public void SetZoomAndPan(ZoomPanCommandArguments arguments)
        {
            EnsureCanZoomOrPan();
        }

        /// <summary>
        /// The single gate shared by all command methods. Arguments are never read, so null
        /// identifiers or collections cause no error here.
        /// </summary>
        private void EnsureCanZoomOrPan()
        {
            if(ThrowOnSet)
            {
                throw new InvalidOperationException("Unexpected zoom action.");
            }
        }
    }
}
