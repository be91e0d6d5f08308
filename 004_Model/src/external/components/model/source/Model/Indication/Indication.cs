/*
 * Holds one recorded indication: its identifier, the owning group's identity, and editable
 * comment, reference number, evaluation status and defect type properties. It also holds the list
 * of measured entries and a captured image. IndicationFactory constructs it, fills InternalEntries
 * and sets Image after raising its screenshot event. IndicationTable owns it and disposes it on
 * removal or clear. Each editable property is built through the shared builder pools with
 * DiagnosticSingleton.HandlePropertyLogging as the logging callback. The instance owns its entries
 * and properties, so Dispose releases the entries first and then the four underlying properties.
 */
namespace Minoza.Model.Indication
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Id;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;
    using BaseUtil.Net.Value.Presentation.Builder;
    using BaseUtil.Net.Utilities;

    using DefectTypeDataSource;

    using Minoza.Model.Diagnostic;
    using Minoza.Model.Tool.Property;

    internal sealed class Indication : IIndication, IDisposable
    {
        /// <summary>
        /// Name looked up in the supplied defect type list to pick the starting defect type of
        /// every new indication.
        /// </summary>
        private const string DefaultDefectType = "None";

        private readonly ValueProperty<string> _comment;
        private readonly ValueProperty<string> _referenceNumber;
        private readonly ChoiceProperty<EvaluationStatus> _evaluationStatus;
        /// <summary>
        /// Raw defect type property; this is what Dispose releases, while callers only reach it
        /// through _nullCoercedDefectType.
        /// </summary>
        private readonly ChoiceProperty<IDefectType> _defectType;
        private readonly NullCoercedChoicePropertyDecorator<IDefectType> _nullCoercedDefectType;

        /// <summary>
        /// Concrete, mutable entry list; the factory adds entries through it, and Entries exposes
        /// the same list to callers as read-only.
        /// </summary>
        internal LocalObservableList<IndicationEntry> InternalEntries { get; private set; }

        public IndicationIdentifier Identifier { get; private set; }
        public IGroupInformation Group { get; private set; }
        public IValueProperty<string> ReferenceNumber 
        { 
            get { return this._referenceNumber; }
        }
        public IValueProperty<string> Comment
        {
            get { return this._comment; }
        }
        public IChoiceProperty<IDefectType> DefectType
        {
            get { return this._nullCoercedDefectType; }
        }
        public IChoiceProperty<EvaluationStatus> EvaluationStatus
        {
            get { return this._evaluationStatus; }
        }
        public IObservableReadOnlyList<IIndicationEntry> Entries
        {
            get { return this.InternalEntries; }
        }
        public Bitmap Image { get; internal set; }

        /// <summary>
        /// defectTypes supplies the choices of DefectType and, through DefaultDefectType, its
        /// starting value.
        /// </summary>
        internal Indication(IndicationIdentifier identifier, IGroupInformation groupInformation, List<IDefectType> defectTypes)
        {
            this.Identifier = identifier;
            this.Group = groupInformation;
            this.InternalEntries = new LocalObservableList<IndicationEntry>();

            // Comment and reference number each start as an empty string in an observable value,
            // which then becomes the source of a value property.
            var commentValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging)
                                           .SetValue(string.Empty)
                                           .BuildResult();
            this._comment = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging)
                                        .SetSourceValue(commentValue)
                                        .BuildResult("Comment_Property");

            var referenceNumberValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging)
                                           .SetValue(string.Empty)
                                           .BuildResult();
            this._referenceNumber = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging)
                                        .SetSourceValue(referenceNumberValue)
                                        .BuildResult("ReferenceNumber_Property");

            // Evaluation status offers every value of the enum as a choice and starts at
            // NotEvaluated.
            this._evaluationStatus = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<EvaluationStatus>(DiagnosticSingleton.HandlePropertyLogging)
                                                .SetValue(DefectTypeDataSource.EvaluationStatus.NotEvaluated)
                                                .SetAvailableItems(Enum.GetValues(typeof(EvaluationStatus)).Cast<EvaluationStatus>())
                                                .BuildResult("EvaluationStatus_Property");

            // Choices come from defectTypes, and the starting value is the entry
            // DefectTypeUtils.GetDefectType finds for DefaultDefectType.
            this._defectType = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<IDefectType>(DiagnosticSingleton.HandlePropertyLogging)
                                        .SetAvailableItems(defectTypes)
                                        .SetValue(DefectTypeUtils.GetDefectType(defectTypes, DefaultDefectType))
                                        .BuildResult(string.Empty);

            // Wraps the raw property; DefectType hands out this decorator instead of _defectType.
            this._nullCoercedDefectType = new NullCoercedChoicePropertyDecorator<IDefectType>(this._defectType);
        }
        public void Dispose()
        {
            // Each entry is disposed before the list is cleared so that no entry is dropped
            // undisposed; the four properties this instance built are released afterwards.
            foreach (var entry in this.InternalEntries)
            {
                entry.Dispose();
            }
            this.InternalEntries.Clear();

            this._defectType.Dispose();
            this._evaluationStatus.Dispose();
            this._comment.Dispose();
            this._referenceNumber.Dispose();
        }
    }
}
