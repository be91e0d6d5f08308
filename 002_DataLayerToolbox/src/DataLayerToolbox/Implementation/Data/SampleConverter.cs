/*
 * Converts raw integer samples to float amplitudes using a linear scale that the constructor picks
 * once from the sample and value intervals. The constructor stores two closures, one for a single
 * sample and one for a short array, so each ToFloat call only forwards to a closure and never
 * re-tests the interval. The constructor is private, so instances come only from the two static
 * factories.
 */
using System;
using System.Runtime.CompilerServices;
using Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.Data
{
    public class SampleConverter
    {
        private Func<int, float> _converter;
        private Func<short[], float[]> _converterArray;

        private SampleConverter(IntInterval sampleInterval, FloatInterval valueInterval)
        {
            var samplingRange = (uint)sampleInterval.Length;
            var valueRange = valueInterval.Length;

            // A negative Begin selects the signed mapping. The range counts both ends, samples
            // above End are moved down by the full range, and the rest are shifted up by one
            // before scaling. For -100..100 onto -100..100 the multiplier is 200/201, so sample 0
            // gives about 0.995 and sample 101 becomes -100, giving about -99.5.
            if (sampleInterval.Begin < 0)
            {
                var samplingMaximum = (short)sampleInterval.End;
                samplingRange += 1; // Range is INCLUSIVE
                var sampleMultiplier = valueRange / samplingRange;
                
                _converter      = sample => ((sample > samplingMaximum) ? (sample - (int)samplingRange) : (sample + 1)) * sampleMultiplier;
                _converterArray = sampleArray =>
                {
                    var result = new float[sampleArray.Length];
                    for (int i = 0; i < sampleArray.Length; i++)
                    {
                        result[i] = ((sampleArray[i] > samplingMaximum) ? (sampleArray[i] - (int)samplingRange) : (sampleArray[i] + 1)) * sampleMultiplier;
                    }
                    return result;
                };
            }
            else
            {
                // Non-negative Begin uses a plain product, so 0..255 onto 0..1 maps 255 to 1.
                var sampleMultiplier = valueRange / samplingRange;

                _converter      = sample => sample * sampleMultiplier;
                _converterArray = sampleArray =>
                {
                    var result = new float[sampleArray.Length];
                    for (int i = 0; i < sampleArray.Length; i++)
                    {
                        result[i] = sampleArray[i] * sampleMultiplier;
                    }
                    return result;
                };
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float ToFloat(int sample)
        {
            return _converter(sample);
        }

        public float[] ToFloat(short[] sampleArray)
        {
            return _converterArray(sampleArray);
        }

        public static SampleConverter CreateNewFromIntervals(IntInterval   sampleInterval,
                                                             FloatInterval valueInterval)
        {
            return new SampleConverter(sampleInterval, valueInterval);
        }

        /// <summary>
        /// Only the upper value bound is multiplied, so a multiplier of 2 turns -100..100 into
        /// -100..200.
        /// </summary>
        public static SampleConverter CreateNewFromDescriptor(AscanDescriptor descriptor,
                                                              int amplitudeMultiplier = 1)
        {
            return new SampleConverter(new IntInterval(descriptor.AmplitudeSampleMin,
                                                       descriptor.AmplitudeSampleMax),
                                       new FloatInterval(descriptor.AmplitudeValueMin,
                                                         descriptor.AmplitudeValueMax * amplitudeMultiplier));
        }
    }
}
