/*
 * Internal formation settings. It raises events before a formation type changes and when gate
 * enablement changes. It has calls to set the business group, read the TFM formation, test for
 * TOFD and get the ultrasound formation. It can also refresh the available formation types and
 * apply or extract a formation setup.
 */
using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Setup;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IInternalFormationSettings : IFormationSettings
    {
        /// <summary>
        /// Raised before the formation type changes, with FormationTypeEventArgs carrying the
        /// details.
        /// </summary>
        event EventHandler<FormationTypeEventArgs> FormationTypeChanging;

        event Action IsGateEnabledChanged;

        void SetBusinessGroup(IContextGroup newBusinessGroup);

        IReadOnlyValueProperty<IInternalTfmFormation> InternalTfmFormation { get; }

        bool IsFormationTofd();

        IInternalUltrasoundFormation GetInternalUltrasoundFormation();

        void UpdateAvailableFormationTypes();

        void ApplySetup(FormationSetup formationSetup);

        FormationSetup ExtractSetup();
    }
}
