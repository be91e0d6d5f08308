/*
 * Internal unit settings. Its two handler lists are mutable, so extra actions can be added for
 * correction-type and unit-type values. It also exposes the correction type as an observable value
 * and can update the distance unit or apply a group setup.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Value;
using Minoza.Model.Setup;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IInternalUltrasoundUnitTypeSettings : IUltrasoundUnitTypeSettings
    {
        /// <summary>
        /// IList of actions, so callers can add or remove handlers directly.
        /// </summary>
        IList<Action<UltrasoundCorrectionType>> AdditionalCorrectionTypeHandlers { get; }

        IList<Action<UltrasoundUnitType>> AdditionalUnitTypeHandlers { get; }

        IObservableValue<UltrasoundCorrectionType> UltrasoundCorrectionTypeValue { get; }

        void UpdateDistanceUnit();

        void ApplySetup(GroupSetup groupSetup);
    }
}
