/*
 * Disposable reading selection for calibration. It holds a test-execution flag, a settable list of
 * calibration reading types and the selected active readings. It also has calls to configure
 * current readings and to change the group they apply to.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading
{
    internal interface ICalibrationReadingConfigurator : IReadingSelection, IDisposable
    {
        bool IsExecutingTests { get; set; }

        void SetCalibrationReadingTypeList(IReadOnlyList<ReadingType> types);

        IObservableReadOnlyList<IReading> SelectedActiveReadings { get; }

        void ConfigureCurrentReadings();

        void SetGroup(IInternalGroup group);
    }
}
