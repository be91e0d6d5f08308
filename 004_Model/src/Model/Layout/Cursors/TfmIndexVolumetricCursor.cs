using System;
using System.Collections.Generic;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using FoundationCLI.Geometry3D;
using Minoza.Model.Data;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Cursors
{
    /// <summary>
	/// index based ultrasound volumetric cursor. This cursor provide a cross sections 
	/// at a given index with all possible depths of the specifed computation zone.
	/// </summary>
	internal class TfmIndexVolumetricCursor : TfmVolumetricCursor
	{
        public TfmIndexVolumetricCursor(IDisplayAxis indexAxis, IDisplayAxis depthAxis, INumericProperty<double> cursorValue,
			IComputationZone computationZone, Specimen.IInternalSpecimen specimen, CursorUsage cursorUsage, Color color, AxisType axisType)
			: base(indexAxis, depthAxis, cursorValue, computationZone, specimen, cursorUsage, color, axisType)
		{
			InternalUpdateCursorSegments();
		}

		protected override void UpdateCursorSegments()
		{
			InternalUpdateCursorSegments();
		}

		/// <summary>
		/// Builds a single segment at the current index, from the zone's minimum depth to its
		/// maximum depth, projected onto Y and Z.
		/// </summary>
		private void InternalUpdateCursorSegments()
		{
			// Cursor.Value is the same property as CursorValue, because the base passes
			// _cursorValue to the cursor both at construction and in Update.
			double indexValue = Cursor.Value.Value;

			IComputationZone zone = ComputationZone;
			Specimen.IInternalSpecimen specimen = Specimen;

			var inputMin = new Point(0, indexValue, zone.DepthMinimum.Value);
			var inputMax = new Point(0, indexValue, zone.DepthMaximum.Value);

			Point outputMin = specimen.ConvertToVolumetricPoint(inputMin);
			Point outputMax = specimen.ConvertToVolumetricPoint(inputMax);

			// Create a segments Dictionary
			var segments = new Dictionary<int, TwoDimensionalSegment>()
			               	{
			               		{
			               			0, new TwoDimensionalSegment()
			               			   	{
			               			   		Start = new TwoDimensionalPoint(outputMin.Y, outputMin.Z),
			               			   		End = new TwoDimensionalPoint(outputMax.Y, outputMax.Z)
			               			   	}
			               			}
			               	};

			// Update the cursor
			Cursor.SegmentsInternal.Swap(segments);
		}

		// Check if the source axis is Depth Axis
		public bool IsSourceAxisMatch(IAxis axisReferenceAxis)
		{
		    // Matches any depth axis by type, not a particular axis instance.
		    return axisReferenceAxis.Type == AxisType.DepthAxis;
		}

		// Move the cursor to a specified position
		public void Move(double position)
		{
            CursorValue.Value = position;
		}
	}
}
