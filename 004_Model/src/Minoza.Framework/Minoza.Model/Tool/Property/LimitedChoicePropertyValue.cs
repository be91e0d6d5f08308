/*
 * Declares a choice value whose item type must implement IReadOnly. It adds no behaviour and
 * passes every constructor argument, including the optional notification lock, straight to
 * ChoiceValue.
 */
using BaseUtil.Net;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Tool.Property
{
    public class LimitedChoiceValue<T> : ChoiceValue<T> where T : IReadOnly
    {
        public LimitedChoiceValue(IValueAccessor<T> valueAccessor, ObservableList<T> items, IValueAccessor<bool> readOnlyAccessor, UnitType unitType, DebugInformation debugInformation, bool isUnlimited, INotificationLock notificationLock = null)
        : base(valueAccessor, items, readOnlyAccessor, unitType, debugInformation, isUnlimited, notificationLock)
        { }
    }
}
