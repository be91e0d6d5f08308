/*
 * Keeps the thickness source selected at construction and reselects it on Restore; a null choice
 * throws ArgumentNullException.
 */
using System;
using BaseUtil.Net.Value;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer
{
    class ThicknessSourceRestorer : IStateRestorer
    {
        private readonly ChoiceValue<IThicknessSource> _thicknessSourceChoice;
        private readonly IThicknessSource _thicknessSource;

        public ThicknessSourceRestorer(ChoiceValue<IThicknessSource> thicknessSourceChoice)
        {
            if(thicknessSourceChoice == null)
            {
                throw new ArgumentNullException(nameof(thicknessSourceChoice));
            }
            _thicknessSourceChoice = thicknessSourceChoice;
            _thicknessSource = thicknessSourceChoice.Value;
        }

        public void Restore()
        {
            // The write goes through SetValue on the concrete ChoiceValue, the same call the
            // encoder restorer uses for its choices.
            _thicknessSourceChoice.SetValue(_thicknessSource);
        }
    }
}
