// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// One beam of a formation: its refracted angle (degrees) and the elements (from 1) that fire it.
    /// </summary>
    public sealed class FocalLaw
    {
        private FocalLaw(double refractedAngle, int firstElement, int elementAperture)
        {
            RefractedAngle = refractedAngle;
            FirstElement = firstElement;
            ElementAperture = elementAperture;
        }

        /// <summary>
        /// Refracted angle of the beam.
        /// </summary>
        public double RefractedAngle { get; }

        /// <summary>
        /// First element of the beam.
        /// </summary>
        public int FirstElement { get; }

        /// <summary>
        /// Number of elements of the beam.
        /// </summary>
        public int ElementAperture { get; }

        /// <summary>
        /// The beams the parameters describe: the angles of a sectorial formation, the aperture positions of a linear
        /// one, both for a compound one, the single beam of a conventional one.
        /// </summary>
        public static IReadOnlyList<FocalLaw> Calculate(ICommonBeamGenerationParameters parameters)
        {
            var laws = new List<FocalLaw>();
            switch (parameters)
            {
                case ISectorialBeamGenerationParameters sectorial:
                    foreach (double angle in Angles(sectorial.FirstBeamRefractedAngle.Value, sectorial.LastBeamRefractedAngle.Value, sectorial.BeamRefractedAngleStep.Value))
                    {
                        laws.Add(new FocalLaw(angle, sectorial.FirstElement.Value, sectorial.ElementAperture.Value));
                    }

                    break;
                case ILinearBeamGenerationParameters linear:
                    foreach (int element in Positions(linear.FirstElement.Value, linear.LastElement.Value, linear.ElementAperture.Value, linear.ElementStep.Value))
                    {
                        laws.Add(new FocalLaw(linear.BeamRefractedAngle.Value, element, linear.ElementAperture.Value));
                    }

                    break;
                case ICompoundBeamGenerationParameters compound:
                    foreach (int element in Positions(compound.FirstElement.Value, compound.LastElement.Value, compound.ElementAperture.Value, 1.0))
                    {
                        foreach (double angle in Angles(compound.FirstBeamRefractedAngle.Value, compound.LastBeamRefractedAngle.Value, compound.BeamRefractedAngleStep.Value))
                        {
                            laws.Add(new FocalLaw(angle, element, compound.ElementAperture.Value));
                        }
                    }

                    break;
                case IConventionalBeamGenerationParameters conventional:
                    laws.Add(new FocalLaw(conventional.RefractedAngle.Value, 1, 1));
                    break;
            }

            return laws;
        }

        private static IEnumerable<double> Angles(double first, double last, double step)
        {
            int count = step <= 0 ? 1 : (int)Math.Floor(Math.Abs(last - first) / step + 1e-9) + 1;
            double direction = last >= first ? 1.0 : -1.0;
            for (int i = 0; i < count; i++)
            {
                yield return first + direction * i * step;
            }
        }

        private static IEnumerable<int> Positions(int first, int last, int aperture, double step)
        {
            int increment = Math.Max(1, (int)Math.Round(step));
            int lastStart = Math.Max(first, last - aperture + 1);
            for (int element = first; element <= lastStart; element += increment)
            {
                yield return element;
            }
        }
    }
}
