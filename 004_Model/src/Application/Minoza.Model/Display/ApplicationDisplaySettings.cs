/*
 * Exposes two display choices: the unit system, which reads and writes the shared Units singleton,
 * and a theme built here from every ThemeType value with Dark selected at the start. The theme
 * property uses the notification lock passed to the constructor.
 */
using System;
using System.Linq;

using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;

using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;


namespace Minoza.Model.Display
{
    public class ApplicationDisplaySettings : IApplicationDisplaySettings
    {
        public IChoiceProperty<UnitSystem> CurrentUnitSystem
        {
            get => Units.Instance.CurrentUnitSystem;
            // Keeps no property object of its own: only the chosen value is copied into the
            // singleton's property, so every reader of Units.Instance sees it.
            set => Units.Instance.CurrentUnitSystem.Value = value.Value;
        }

        public IChoiceProperty<ThemeType> Theme { get; }


        public ApplicationDisplaySettings(INotificationLock notificationLock)
        {
            // This assignment goes through the setter, so only the wrapped value is written back
            // to the singleton and the new ChoiceProperty object is not kept. The debug names
            // below therefore land on the singleton's property.
            CurrentUnitSystem = new ChoiceProperty<UnitSystem>(
                Units.Instance.CurrentUnitSystem.ChoiceValue,
                notificationLock
            );

            CurrentUnitSystem.DebugInformation.NameSpace = GetType().FullName;
            CurrentUnitSystem.DebugInformation.DebugName = "CurrentUnitSystem";

            ChoiceValueBuilder<ThemeType> rendererTypeChoiceValueBuild =
                ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<ThemeType>(DiagnosticSingleton.HandlePropertyLogging);

            // Every ThemeType member becomes a choice, so a new enum member is offered without
            // changes here.
            rendererTypeChoiceValueBuild.SetAvailableItemsLocal(Enum.GetValues(typeof(ThemeType)).Cast<ThemeType>());
            rendererTypeChoiceValueBuild.SetValue(ThemeType.Dark);

            ChoicePropertyBuilder<ThemeType> dataVisualizationSetupBuilder =
                PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<ThemeType>(DiagnosticSingleton.HandlePropertyLogging);

            dataVisualizationSetupBuilder.SetSourceValue(rendererTypeChoiceValueBuild.BuildResult());

            dataVisualizationSetupBuilder.NotificationLock = notificationLock;

            Theme = dataVisualizationSetupBuilder.BuildResult();
        }
    }
}
