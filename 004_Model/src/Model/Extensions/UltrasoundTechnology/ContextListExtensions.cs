/*
 * Turns UT contexts into value sequences (IDs, probe-relative refracted angles, aperture numbers)
 * and sums each up as minimum, maximum, step and whether the step is constant. Every summary goes
 * through ExtractInformations, which copies and sorts the values, so input order does not change
 * it. Only ExtractRefractedAngleStep reads the list in its given order.
 */
using System.Collections.Generic;
using System.Linq;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Extensions
{
    /// <summary>
    /// Defines enumeration extraction methods for a list of UT contexts.
    /// </summary>
    internal static class ContextListExtensions
    {
        #region list extraction methods

        public static IEnumerable<uint> ExtractIds(this IEnumerable<IContext> contexts)
        {
            return contexts.Select(context => context.ID);
        }

        public static IEnumerable<double> ExtractRefractedAngleRelativeToProbe(this IEnumerable<IContext> contexts)
        {
            return contexts.Select(context => context.GetRefractedAngleRelativeToProbe());
        }

        /// <summary>
        /// The contents of the contexts are ignored: n contexts yield the numbers 1 to n, and no
        /// contexts yield an empty range.
        /// </summary>
        public static IEnumerable<int> ExtractVirtualProbeAppertures(this IEnumerable<IContext> contexts)
        {
            int virtualProbeAppertureCount = contexts.Count();
            return Enumerable.Range(1, virtualProbeAppertureCount);
        }

        #endregion

        #region sequence information extraction

        public static SequenceInformations<uint> ExtractIdInformations(this IEnumerable<IContext> contexts)
        {
            return ExtractInformations<uint>(contexts.ExtractIds(), 1, (first, second) => first - second, (first, second) => first == second);
        }

        /// <summary>
        /// Returns 1 for fewer than two contexts. Otherwise it returns the difference between the
        /// raw refracted angles of the first two contexts in list order, which can be zero or
        /// negative.
        /// </summary>
        public static double ExtractRefractedAngleStep(this IReadOnlyList<IContext> contexts)
        {
            if (contexts.Count <= 1)
            {
                return 1;
            }
            // Subtracting in decimal avoids binary error: 45.1 minus 45.0 in double gives
            // 0.10000000000000142, while the decimal difference converts back to 0.1.
            return System.Convert.ToDouble(System.Convert.ToDecimal(contexts[1].BeamPositioning.RefractedAngle.Value) - System.Convert.ToDecimal(contexts[0].BeamPositioning.RefractedAngle.Value));
        }

        public static SequenceInformations<double> ExtractRefractedAngleRelativeToProbeInformations(this IReadOnlyList<IContext> contexts)
        {
            return ExtractRefractedAngleRelativeToProbeInformations(contexts, contexts.ExtractRefractedAngleStep());
        }

        /// <summary>
        /// defaultAngleResolution is reported as the step only when there is exactly one context;
        /// with two or more, the step is measured from the sorted angles.
        /// </summary>
        public static SequenceInformations<double> ExtractRefractedAngleRelativeToProbeInformations(this IEnumerable<IContext> contexts, double defaultAngleResolution)
        {
            return ExtractInformations(contexts.ExtractRefractedAngleRelativeToProbe(), defaultAngleResolution,
                (first, second) => first - second, (first, second) => BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(first, second));
        }

        public static SequenceInformations<int> ExtractVirtualProbeAppertureInformations(this IEnumerable<IContext> contexts)
        {
            return ExtractInformations(contexts.ExtractVirtualProbeAppertures(), 1, (first, second) => first - second, (first, second) => first == second);
        }

        /// <summary>
        /// Empty input gives default values with IsStepConstant false. One item gives that item as
        /// both bounds, defaultStep as the step and IsStepConstant true.
        /// </summary>
        private static SequenceInformations<T> ExtractInformations<T>(IEnumerable<T> itemsEnumerable, T defaultStep, System.Func<T, T, T> differenceHandler, System.Func<T, T, bool> comparer)
        {
            List<T> items = itemsEnumerable.ToList();
            if (items.Count == 0)
            {
                return CreateEmpty<T>();
            }

            if (items.Count == 1)
            {
                return new SequenceInformations<T>{Minimum = items[0], Maximum = items[0], Step = defaultStep, IsStepConstant = true};
            }

            // Sorting ascending keeps every difference non-negative, which matters for uint, where
            // a negative difference would wrap around.
            items.Sort();

            T previous = items[1];
            T firstStep = differenceHandler(previous, items[0]);
            bool isStepConstant = true;
            int itemIndex = 2;
            // The first step (second item minus first) is the reference, and the loop stops at the
            // first step that differs. Example: 30, 35, 45 gives step 5, then 10 breaks it, so
            // Minimum 30, Maximum 45, Step 5 and IsStepConstant false. Duplicates give a zero
            // step.
            while (isStepConstant && itemIndex < items.Count)
            {
                T current = items[itemIndex++];
                T currentStep = differenceHandler(current, previous);
                isStepConstant = comparer(currentStep, firstStep);
                previous = current;
            }

            return new SequenceInformations<T>
            {
                Minimum = items.First(),
                Maximum = items.Last(),
                Step = firstStep, 
                IsStepConstant = isStepConstant
            };
        }

        private static SequenceInformations<T> CreateEmpty<T>()
        {
            return new SequenceInformations<T>
            {
                Minimum = default(T),
                Maximum = default(T),
                Step = default(T),
                IsStepConstant = false
            };
        }

        #endregion
    }
}
