/*
 * The internal cursor combines ICursor, ILineIndicator and IDisposable, and adds a setter for a
 * label value converter with its success color and state source.
 */
using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Configuration;
using BtColor = BaseUtil.Net.Value.Presentation.Color;

namespace Minoza.Model.Layout.Cursors
{
    interface IInternalCursor : ICursor, ILineIndicator, IDisposable
    {
        void SetLabelValueConverter(ILimitedValueConverter<double> converter, BtColor conversionSuccessColor, IReadOnlyValueProperty<bool> conversionStateSource);
    }
}
