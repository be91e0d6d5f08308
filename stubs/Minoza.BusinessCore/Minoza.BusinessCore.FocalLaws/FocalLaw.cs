// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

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
        /// one, consecutive angles each on its own aperture position for a compound one, the laws of the law file of a
        /// custom one, the single beam of a conventional one.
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
                    // One beam per angle, the angles in order, the aperture moving evenly from the first position to the last.
                    List<double> angles = Angles(compound.FirstBeamRefractedAngle.Value, compound.LastBeamRefractedAngle.Value, compound.BeamRefractedAngleStep.Value).ToList();
                    List<int> positions = Positions(compound.FirstElement.Value, compound.LastElement.Value, compound.ElementAperture.Value, 1.0).ToList();
                    for (int i = 0; i < angles.Count; i++)
                    {
                        int position = positions[angles.Count == 1 ? 0 : (int)Math.Round(i * (positions.Count - 1) / (double)(angles.Count - 1))];
                        laws.Add(new FocalLaw(angles[i], position, compound.ElementAperture.Value));
                    }

                    break;
                case CustomBeamGenerationParameters custom:
                    laws.AddRange(Read(custom.LawFilePath));
                    break;
                case IConventionalBeamGenerationParameters conventional:
                    laws.Add(new FocalLaw(conventional.RefractedAngle.Value, 1, 1));
                    break;
            }

            return laws;
        }

        /// <summary>
        /// Reads a focal law file: one law per line, its refracted angle (degrees), first element (from 1) and number of
        /// elements, separated by spaces; blank lines and lines starting with '#' are skipped.
        /// </summary>
        /// <exception cref="FormatException">A line is not a law.</exception>
        public static IReadOnlyList<FocalLaw> Read(string lawFilePath)
        {
            var laws = new List<FocalLaw>();
            string[] lines = File.ReadAllLines(lawFilePath);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length != 3 || !double.TryParse(fields[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double angle)
                    || !int.TryParse(fields[1], out int firstElement) || !int.TryParse(fields[2], out int aperture) || firstElement < 1 || aperture < 1)
                {
                    throw new FormatException($"{Path.GetFileName(lawFilePath)}, line {i + 1}: '{line}' is not 'angle first-element aperture'.");
                }

                laws.Add(new FocalLaw(angle, firstElement, aperture));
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
