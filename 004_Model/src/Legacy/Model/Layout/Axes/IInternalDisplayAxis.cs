/*
 * Internal view of a display axis: its reference axis, zoom and elements, each in its internal,
 * disposable form.
 */
using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Axes
{
	internal interface IInternalDisplayAxis : IDisplayAxis, IDisposable
	{
		IInternalAxis InternalReferenceAxis { get; }
		IInternalAxisZoom InternalZoom { get; }
		IInternalDisplayAxisElementCollection InternalElements { get; }
	}
}
