using Minoza.Model.Inspection;
using Minoza.Model.Inspection.Encoder;

namespace Minoza.Model.Layout.Scans
{
	/// <summary>
	/// Decides the business scan buffer size from the current state and the primary scan encoder.
	/// </summary>
	internal static class HistoryScanCompressionRules
	{
		/// <summary>
		/// this static method will call the 'real' CalculateBusinessScanBufferSize with the needed arguments
		/// to preserve define the given hardware test configuration determination (needed compression or not)
		/// </summary>
		/// <param name="stateMachine"></param>
		/// <param name="inspection"></param>
		/// <param name="modelTargetedScanSize"></param>
		/// <returns></returns>
		public static int CalculateBusinessScanBufferSize(IReadOnlyStateMachine stateMachine, IInspection inspection, int modelTargetedScanSize)
		{
			return CalculateBusinessScanBufferSize(IsBusinessCompressionNeeded(stateMachine, inspection), modelTargetedScanSize);
		}


		/// <summary>
		/// Compute Buffer Size for the business side, using the Needs about History computation compression
		/// and history Bufer size of the model
		/// </summary>
		/// <param name="isBusinessCompressionNeeded"></param>
		/// <param name="modelTargetedScanSize"></param>
		/// <returns></returns>
		private static int CalculateBusinessScanBufferSize(bool isBusinessCompressionNeeded, int modelTargetedScanSize)
		{
			if(isBusinessCompressionNeeded == false)
			{
				// int.MaxValue works as an unlimited size, so history is never compressed in this
				// case.
				return int.MaxValue;
			}
			else
			{
				return modelTargetedScanSize;
			}
		}

		private static bool IsBusinessCompressionNeeded(IReadOnlyStateMachine stateMachine, IInspection inspection)
		{
			State state = stateMachine.CurrentState;
			// Assumes the inspection has an encoder configured for the primary axis.
			EncoderIdentifier scanEncoderIdentifier = inspection.ConfiguredEncoders[EncoderAxis.Primary].Value;
			return IsBusinessCompressionNeeded(state, scanEncoderIdentifier);
		}

		private static bool IsBusinessCompressionNeeded(State state, EncoderIdentifier scanEncoderIdentifier)
		{
			// Compression is only needed in the Hardware_Test state with a time-based primary
			// encoder; every other combination returns false.
			if(state != State.Hardware_Test)
			{
				return false;
			}
			return scanEncoderIdentifier == EncoderIdentifier.Time;
		}
	}
}
