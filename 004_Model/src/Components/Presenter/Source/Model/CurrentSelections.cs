/*
 * Holds the current cursor selections as three observable properties: whether a cursor is
 * selected, which axis it sits on and what it is used for. Each property wraps its own backing
 * value. Both the value and the property come from shared builder pools, and the diagnostic
 * logging handler is attached to each.
 */
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using System;
using System.Linq;

namespace Minoza.Model
{
   public class CurrentSelections : ICurrentSelections
   {
      #region Properties

      public IChoiceProperty<CursorUsage> CurrentCursorUsage { get; }
      public IValueProperty<bool> IsCursorSelected { get; }
      public IChoiceProperty<AxisType> CurrentCursorAxis { get; }

      #endregion

      #region Building

      /// <summary>
      /// The constructor is internal, so only code in this assembly creates it. Each pooled builder
      /// is reset before it is configured. Each value and property is named after its member with a
      /// _Value or _Property suffix, so the two objects behind one member have distinct names.
      /// </summary>
      internal CurrentSelections()
      {
         // The cursor starts out unselected.
         ObservableValue<bool> isCursorSelectedValue =
            ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging).Reset()
            .SetValue(false)
            .BuildResult($"{nameof(IsCursorSelected)}_Value");
         IsCursorSelected = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging).Reset()
            .SetSourceValue(isCursorSelectedValue)
            .BuildResult($"{nameof(IsCursorSelected)}_Property");

         // The offered choices are every AxisType member, read through Enum.GetValues, so a member
         // added to the enum becomes selectable without changing this code. Abscissa is the
         // initial choice.
         ChoiceValue<AxisType> cursorAxisChoiceValue =
            ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<AxisType>(DiagnosticSingleton.HandlePropertyLogging).Reset()
               .SetValue(AxisType.AxisTypeAbscissa)
               .SetAvailableItemsLocal(Enum.GetValues(typeof(AxisType)).Cast<AxisType>())
               .BuildResult($"{nameof(CurrentCursorAxis)}_Value");
         CurrentCursorAxis = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<AxisType>(DiagnosticSingleton.HandlePropertyLogging).Reset()
            .SetSourceValue(cursorAxisChoiceValue)
            .BuildResult($"{nameof(CurrentCursorAxis)}_Property");

         // Usage follows the same pattern: every CursorUsage member is available, and amplitude is
         // selected first.
         ChoiceValue<CursorUsage> cursorUsageChoiceValue =
             ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<CursorUsage>(DiagnosticSingleton.HandlePropertyLogging).Reset()
                .SetValue(CursorUsage.CursorUsageAmplitude)
                .SetAvailableItemsLocal(Enum.GetValues(typeof(CursorUsage)).Cast<CursorUsage>())
                .BuildResult($"{nameof(CurrentCursorUsage)}_Value");
         CurrentCursorUsage = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<CursorUsage>(DiagnosticSingleton.HandlePropertyLogging).Reset()
            .SetSourceValue(cursorUsageChoiceValue)
            .BuildResult($"{nameof(CurrentCursorUsage)}_Property");
      }

      #endregion
   }
}
