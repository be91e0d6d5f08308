using System;
using System.Collections.Generic;
using Minoza.Model.File;
using ModelReadingType = Minoza.Model.Reading.ReadingType;
using ModelSetupReadingType = Minoza.Model.Setup.Enums.ReadingType;

namespace Minoza.Model.Tool.Converter
{
    /// <summary>
    /// Convert a <see cref="List{T}"/> collection to <see cref="Reading.ReadingType"/> and vice-versa.
    /// </summary>
    public static class ReadingTypeEnumerableConverter
    {
        /// <summary>
        /// Convert setup reading type to reading type type.
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <returns>converted value.</returns>
        public static List<List<ModelReadingType>> Convert(List<List<ModelSetupReadingType>> value)
        {
            // The output has one inner list per input list, in the same order, and empty inner
            // lists stay empty. A null outer or inner list throws when it is enumerated.
            List<List<ModelReadingType>> result = new List<List<ModelReadingType>>();
            int xIndex = 0;

            foreach (List<ModelSetupReadingType> t in value)
            {
                result.Add(new List<ModelReadingType>());
                foreach (ModelSetupReadingType k in t)
                {
                    // xIndex always equals result.Count - 1, so items go into the list just added.
                    result[xIndex].Add(SetupEnumsConverter.Convert(k));
                }

                xIndex++;
            }

            return result;
        }

        /// <summary>
        ///  Convert reading type to setuo reading type type.
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <returns>converted value.</returns>
        public static List<List<ModelSetupReadingType>> ConvertBack(List<List<ModelReadingType>> value)
        {
            List<List<ModelSetupReadingType>> result = new List<List<ModelSetupReadingType>>();
            int xIndex = 0;

            foreach (List<ModelReadingType> t in value)
            {
                result.Add(new List<ModelSetupReadingType>());
                foreach (ModelReadingType k in t)
                {
                    // Overload resolution on the argument type picks the reverse mapping here.
                    result[xIndex].Add(SetupEnumsConverter.Convert(k));
                }

                xIndex++;
            }

            return result;
        }
    }
}
