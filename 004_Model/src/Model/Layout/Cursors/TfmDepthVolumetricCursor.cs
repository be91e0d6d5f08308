/*
 * Traces a constant-depth cursor across the index range of the computation zone. Each sampled
 * index is mapped through the specimen into volumetric coordinates, and consecutive points are
 * joined into segments. The base class calls UpdateCursorSegments when the cursor value or the
 * zone changes.
 */
using System.Collections.Generic;
using FoundationCLI.Geometry3D;
using Minoza.Model.Data;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Cursors
{
	/// <summary>
	/// depth based ultrasound volumetric cursor. The depth is defined the depth in the cursor. The corresponding index value vary accordingly.
	/// </summary>
	internal class TfmDepthVolumetricCursor : TfmVolumetricCursor
	{
        public TfmDepthVolumetricCursor(IDisplayAxis indexAxis, IDisplayAxis depthAxis, INumericProperty<double> cursorValue,
			IComputationZone computationZone, Specimen.IInternalSpecimen specimen, CursorUsage cursorUsage, Color color, AxisType axisType)
			: base(indexAxis, depthAxis, cursorValue, computationZone, specimen, cursorUsage, color, axisType)
		{
			InternalUpdateCursorSegments();
		}

		protected override void UpdateCursorSegments()
		{
			InternalUpdateCursorSegments();
		}

		void InternalUpdateCursorSegments()
		{
			var segments = new Dictionary<int, TwoDimensionalSegment>();
			var previousPoint = new Point(0, 0, 0);

			IComputationZone zone = ComputationZone;
			double indexMinimum = zone.IndexMinimum.Value;
			double indexStep = zone.IndexStep.Value;
			double depthValue = CursorValue.Value;
			Specimen.IInternalSpecimen specimen = Specimen;

			// A step of zero or less yields no points, so the swap clears the cursor.
			if (indexStep > 0)
			{
				// The sample count includes both ends: min 0, max 10 and step 2.5 give 5 points
				// and segments keyed 0 to 3. The comparison is in double, so a fractional count
				// such as 4.33 still lets i reach 4.
				double numberOfStep = (zone.IndexMaximum.Value - indexMinimum) / indexStep + 1;

				for (int i = 0; i < numberOfStep; i++)
				{
					double indexValue = i * indexStep + indexMinimum;
					var input = new Point(0, indexValue, depthValue);

					Point output = specimen.ConvertToVolumetricPoint(input);

					if (i > 0)
					{
						var segment = new TwoDimensionalSegment()
						              	{
						              		Start = new TwoDimensionalPoint(previousPoint.Y, previousPoint.Z),
						              		End = new TwoDimensionalPoint(output.Y, output.Z)
						              	};

						segments.Add(i - 1, segment);
					}

					previousPoint = output;
				}
			}

			Cursor.SegmentsInternal.Swap(segments);
		}
	}
}
