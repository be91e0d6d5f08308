/*
 * A disposable axis zoom that also exposes the read-only zoom-pan it refers to.
 */
using Minoza.Model.UltrasoundTechnology.Zoom;
using System;

namespace Minoza.Model.Layout.Axes
{	
	internal interface IInternalAxisZoom : IAxisZoom, IDisposable
	{
		IReadOnlyZoomPan ReferenceZoomPan { get; }
	}
}
