using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using BaseUtil.Net.Utilities;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// This is the base class to create a ProbeAdapter that holds the model components dedicated to a probe.
    /// </summary>
    internal abstract class ProbeAdapter
        : IProbeData
    {
        #region Fields

        private readonly Lazy<ValueProperty<bool>>              _isIntegratedWedge;
        private readonly Lazy<ChoiceProperty<ProbeElementType>> _elementType;
        private readonly Lazy<ChoiceProperty<TransducerOrientation>> _multiElementTransducerOrientation;
        private readonly Lazy<ValueProperty<string>>            _serie;
        private readonly Lazy<ValueProperty<string>>            _model;
        private readonly Lazy<ValueProperty<string>>            _userDefinedIdentifier;
        private readonly Lazy<ValueProperty<bool>>              _isProbeKeyValid;
        private readonly Predicate<ProbeKey>                    _validateProbeKey;

        #endregion Fields

        /// <summary>
        /// Each subclass copies itself. The validator/isReadOnly pair must follow the same rule as
        /// the constructor.
        /// </summary>
        internal abstract ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, bool isReadOnly);
        internal abstract ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly);

        #region Events

        /// <summary>
        /// Raised only by the Serie/Model/UserDefinedIdentifier setters, with the property name
        /// "ProbeKey".
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler ProbeKeyChanged;
        /// <summary>
        /// Raised only through RaiseChanged, which subclasses call.
        /// </summary>
        public event Action<IProbeData> Changed;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets the <see cref="ProbeKey"/>.
        /// Not observable, just will be raised the <see cref="ProbeKeyChanged"/> event when member change.
        /// </summary>
        public ProbeKey ProbeKey { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this property contains data that is not editable or not.
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Gets the "long" name.
        /// </summary>
        public string LongName
        {
            // Computed from the current key on every read. It has no change notification of its
            // own, so listen to ProbeKeyChanged.
            get { return (GetLongName(ProbeKey)); }
        }

        /// <summary>
        /// Gets the "short" name.
        /// </summary>
        public string ShortName
        {
            get { return (GetShortName(ProbeKey)); }
        }

        /// <summary>
        /// Gets the serie of the probe.
        /// </summary>
        public IValueProperty<string> Serie
        {
            get { return _serie.Value; }
        }

        /// <summary>
        /// Gets the model of the probe.
        /// </summary>
        public IValueProperty<string> Model
        {
            get { return _model.Value; }
        }

        /// <summary>
        /// Gets the user defined identifier (can be a sn or a name).
        /// </summary>
        public IValueProperty<string> UserDefinedIdentifier
        {
            get { return _userDefinedIdentifier.Value; }
        }

        /// <summary>
        /// Gets the information about the fact the probe key is valid or not.
        /// </summary>
        public IValueProperty<bool> IsProbeKeyValid
        {
            get { return _isProbeKeyValid.Value; }
        }

        /// <summary>
        /// Gets a value indicating whether this probe contains an integrated wedge or not.
        /// </summary>
        public IValueProperty<bool> IsIntegratedWedge
        {
            get { return _isIntegratedWedge.Value; }
        }

        /// <summary>
        /// Gets the type of our element (conventional or multi element)
        /// </summary>
        public IChoiceProperty<ProbeElementType> ElementType
        {
            get { return _elementType.Value; }
        }

        /// <summary>
        /// Get Single Element Transducer used for the emission.
        /// </summary>
        public virtual ISingleElementTransducer SingleElementPulser { get; }

        /// <summary>
        /// Get Single Element Transducer when for the Reception if the Probe is in Follower (Pitch Catch mode).
        /// </summary>
        public virtual ISingleElementTransducer SingleElementReceiver { get; }

        /// <summary>
        /// Get Single Element Wedge if pulser or receiver per channel are associated to an integrated wedge.
        /// </summary>
        public virtual ISingleElementWedge SingleElementWedge { get; }

        // for multielements

        /// <summary>
        /// Get Multi Element Transducer
        /// </summary>
        public virtual IMultiElementTransducer MultiElementTransducer { get; }

        /// <summary>
        /// Gets The indicator of the first element of a multi element probe
        /// </summary>
        public IChoiceProperty<TransducerOrientation> MultiElementTransducerOrientation
        {
            get { return (_multiElementTransducerOrientation.Value); }
        }

        /// <summary>
        /// Get Multi Element Wedge in case of normal mode (dual mode is different)
        /// </summary>
        public virtual IMultiElementWedge MultiElementWedge { get; }

        /// <summary>
        /// Get Multi Element Dual Wedge
        /// </summary>
        public virtual IMultiElementDualWedge MultiElementDualWedge { get; }

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Create a new instance of <see cref="ProbeAdapter"/>.
        /// </summary>
        /// <param name="probeKey"> The probe's key to be used as base. </param>
        /// <param name="isReadOnly"> Flag indicating if the probe is editable or not. </param>
        /// <param name="validateProbeKey"> Will be called to validate the probe's key for this ProbeAdapter. The adapter is then responsible to check uniqueness based on his known collection.
        ///  Must be null if isReadOnly is 'true'. Mustn't be null if isReadOnly is 'false'. </param>
        protected ProbeAdapter(ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey)
        {
            // Read-only and validator presence must match exactly: a read-only adapter never
            // validates, and an editable one always can.
            if ((isReadOnly == true) && (validateProbeKey != null))
            {
                throw new ArgumentException("Cannot validate key on a read only probe, validateProbeKey should be null"
                    , nameof(validateProbeKey));
            }
            if ((isReadOnly == false) && (validateProbeKey == null))
            {
                throw new ArgumentException("An editable probe must have a validateProbeKey not null"
                    , nameof(validateProbeKey));
            }

            IsReadOnly = isReadOnly;
            ProbeKey          = probeKey;
            _validateProbeKey = validateProbeKey;

            // Lazy defers building each property until first access, so the virtual Get/IsReadOnly
            // overrides are not called while the base constructor is still running.
            _isIntegratedWedge               = new Lazy<ValueProperty<bool>>(InitializeIntegratedWedge);
            _elementType                     = new Lazy<ChoiceProperty<ProbeElementType>>(InitializeElementType);
            _multiElementTransducerOrientation = new Lazy<ChoiceProperty<TransducerOrientation>>(InitializeMultiElementTransducerOrientation);
            _serie                           = new Lazy<ValueProperty<string>>(InitializeSerie);
            _model                           = new Lazy<ValueProperty<string>>(InitializeModel);
            _userDefinedIdentifier           = new Lazy<ValueProperty<string>>(InitializeUserDefinedIdentifier);
            _isProbeKeyValid                 = new Lazy<ValueProperty<bool>>(InitializeIsProbeKeyValid);
        }
        #endregion Constructor

        /// <summary>
        /// Only subclasses that can produce a conventional probe override this; the base always
        /// throws.
        /// </summary>
        internal virtual ConventionalProbe BuildConventionalProbe()
        {
            throw new InvalidOperationException("Not available for this ProbeAdapter");
        }

        /// <summary>
        /// Only subclasses that can produce a phased array probe override this; the base always
        /// throws.
        /// </summary>
        internal virtual PhasedArrayProbe BuildPhasedArrayProbe()
        {
            throw new InvalidOperationException("Not available for this ProbeAdapter");
        }

        /// <summary>
        /// Subclasses with builders to sync from an existing business probe override this.
        /// </summary>
        internal virtual void UpdateBuilderFromBusiness(IConventionalProbe probe)
        {
            // nothing to do here
        }

        #region Virtual method

        /// <summary>
        /// Computes the IntegratedWedge.
        /// </summary>
        /// <returns>  Content of the IntegratedWedge. </returns>
        protected virtual bool GetIsIntegratedWedge()
        {
            // The base has no integrated wedge; subclasses override to report one.
            return (false);
        }

        /// <summary>
        /// Computes the IsMultiElementTransducerOrientationReadOnly.
        /// </summary>
        /// <returns>  Content of the MultiElementTransducerOrientation. </returns>
        protected virtual bool IsMultiElementTransducerOrientationReadOnly()
        {
            // By default the orientation cannot be edited, which keeps the throwing base setter
            // unreachable through the property.
            return (true);
        }

        /// <summary>
        /// Computes the MultiElementTransducerOrientation.
        /// </summary>
        /// <returns>  Content of the MultiElementTransducerOrientation. </returns>
        protected virtual TransducerOrientation GetTransducerOrientation()
        {
            return (default(TransducerOrientation));
        }

        /// <summary>
        /// Set the MultiElementTransducerOrientation.
        /// </summary>
        /// <param name="transducerOrientation"> The Transducer Orientation. </param>
        protected virtual void SetTransducerOrientation(TransducerOrientation transducerOrientation)
        {
            throw (new NotImplementedException("Cannot set transducer orientation for this ProbeAdapter"));
        }

        #endregion

        public bool IsDefaultSerie()
        {
            return (ProbeKey.IsDefaultSerie());
        }

        public bool IsDefaultModel()
        {
            return (ProbeKey.IsDefaultModel());
        }

        /// <summary>
        /// Despite its name, this checks the user-defined identifier of the key.
        /// </summary>
        public bool IsDefaultSerialNumber()
        {
            return (ProbeKey.IsDefaultUserDefinedIdentifier());
        }

        /// <summary>
        /// A constant that does not depend on the current key.
        /// </summary>
        public string GetDefaultSerie()
        {
            return ("Default");
        }

        public static string GetLongName(ProbeKey probeKey)
        {
            string serialNumber            = probeKey.UserDefinedIdentifier;
            bool   isDefaultSerialNumber = probeKey.IsDefaultUserDefinedIdentifier();
            string modelName             = probeKey.Model;

            // A missing or default identifier gives the bare model, e.g. model "M1" gives "M1".
            // Otherwise the identifier is appended, e.g. "M1" and "SN42" give "M1_SN42".
            if (string.IsNullOrEmpty(serialNumber) || (isDefaultSerialNumber))
            {
                return (modelName);
            }

            // Keys reporting IsConventionalUnknown always use the bare model, even when they have
            // a real identifier.
            if (probeKey.IsConventionalUnknown())
            {
                return (modelName);
            }

            return (modelName + "_" + serialNumber);
        }

        /// <summary>
        /// Always the model alone, with no identifier appended.
        /// </summary>
        public static string GetShortName(ProbeKey probeKey)
        {
            string modelName = probeKey.Model;
            return (modelName);
        }

        #region Initializer

        private ValueProperty<bool> InitializeIntegratedWedge()
        {
            // The value comes from GetIsIntegratedWedge and the source is always read-only; only
            // the property's flag follows IsReadOnly.
            ObservableValue<bool> observableDataSource = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().SetValue(GetIsIntegratedWedge).SetReadOnly().BuildResult();

            return PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>()
                .SetSourceValue(observableDataSource)
                .SetReadOnly(IsReadOnly)
                .BuildResult();
        }

        private ChoiceProperty<ProbeElementType> InitializeElementType()
        {
            // The list offers both element types, but the source is read-only and the value is
            // fixed by the key's configuration type at first access.
            ChoiceValue<ProbeElementType> observableDataSource = new ChoiceValueBuilder<ProbeElementType>()
                .SetAvailableItemsLocal(new[] { ProbeElementType.Conventional, ProbeElementType.MultiElement })
                .SetValue(ProbeKey.ProbeConfigurationType.IsConventional() ? (ProbeElementType.Conventional) : (ProbeElementType.MultiElement))
                .SetReadOnly().BuildResult();

            return new ChoicePropertyBuilder<ProbeElementType>().SetSourceValue(observableDataSource).SetReadOnly(IsReadOnly).BuildResult();
        }

        private ChoiceProperty<TransducerOrientation> InitializeMultiElementTransducerOrientation()
        {
            ChoiceValue<TransducerOrientation> observableDataSource = new ChoiceValueBuilder<TransducerOrientation>()
                .SetAvailableItemsLocal(new[] { TransducerOrientation.FirstElementAtTop, TransducerOrientation.FirstElementAtBottom })
                .SetValue(GetTransducerOrientation,SetTransducerOrientation)
                .SetReadOnly(IsMultiElementTransducerOrientationReadOnly()).BuildResult();

            // Two read-only flags apply: the source's comes from the subclass override, and the
            // property's comes from IsReadOnly.
            return new ChoicePropertyBuilder<TransducerOrientation>().SetSourceValue(observableDataSource)
                .SetReadOnly(IsReadOnly)
                .BuildResult();
        }

        private ValueProperty<string> InitializeSerie()
        {
            // Here IsReadOnly is applied to the source rather than the property, so edits are
            // blocked at the value level.
            ObservableValue<string> observableDataSource = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>()
                .SetValue(() => ProbeKey.Serie,SetSerie).SetReadOnly(IsReadOnly).BuildResult();

            return PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>()
                .SetSourceValue(observableDataSource).BuildResult();
        }

        /// <summary>
        /// Null is rejected, but an empty string is accepted and forms a new key.
        /// </summary>
        protected virtual void SetSerie(string serie)
        {
            if (serie == null)
            {
                throw (new ArgumentNullException(nameof(serie)));
            }

            ProbeKey = new ProbeKey(ProbeKey.ProbeKeyType, serie, ProbeKey.Model, ProbeKey.UserDefinedIdentifier, ProbeKey.IntegratedWedgeSerie, ProbeKey.IntegratedWedgeModel, ProbeKey.ProbeConfigurationType);
            // ProbeKey is replaced before validation and before the event, so the validator and
            // ProbeKeyChanged handlers both see the new key. This relies on the constructor rule
            // that an editable adapter always has a non-null validator.
            _isProbeKeyValid.Value.ObservableValue.Value = _validateProbeKey(ProbeKey);
            ProbeKeyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof (ProbeKey)));
        }

        private ValueProperty<string> InitializeModel()
        {
            ObservableValue<string> observableDataSource = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>()
                .SetValue(() => ProbeKey.Model, SetModel).SetReadOnly(IsReadOnly).BuildResult();

            return PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>()
                .SetSourceValue(observableDataSource).BuildResult();
        }

        /// <summary>
        /// Null is rejected, but an empty string is accepted and becomes the model used by both
        /// names.
        /// </summary>
        protected virtual void SetModel(string model)
        {
            if (model == null)
            {
                throw (new ArgumentNullException(nameof(model)));
            }

            ProbeKey = new ProbeKey(ProbeKey.ProbeKeyType, ProbeKey.Serie, model, ProbeKey.UserDefinedIdentifier,ProbeKey.IntegratedWedgeSerie,ProbeKey.IntegratedWedgeModel, ProbeKey.ProbeConfigurationType);
            // Same order as SetSerie: swap the key, revalidate it, then notify.
            _isProbeKeyValid.Value.ObservableValue.Value = _validateProbeKey(ProbeKey);
            ProbeKeyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ProbeKey)));
        }

        private ValueProperty<string> InitializeUserDefinedIdentifier()
        {
            ObservableValue<string> observableDataSource = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>()
                .SetValue(() => ProbeKey.UserDefinedIdentifier, SetUserDefinedIdentifier).SetReadOnly(IsReadOnly).BuildResult();

            return (PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>()
                .SetSourceValue(observableDataSource).BuildResult());
        }

        /// <summary>
        /// Null is rejected. An empty identifier makes GetLongName fall back to the bare model.
        /// </summary>
        protected virtual void SetUserDefinedIdentifier(string userDefinedIdentifier)
        {
            if (userDefinedIdentifier == null)
            {
                throw (new ArgumentNullException(nameof(userDefinedIdentifier)));
            }

            ProbeKey = new ProbeKey(ProbeKey.ProbeKeyType, ProbeKey.Serie, ProbeKey.Model, userDefinedIdentifier, ProbeKey.IntegratedWedgeSerie, ProbeKey.IntegratedWedgeModel, ProbeKey.ProbeConfigurationType);
            // Same order as SetSerie: swap the key, revalidate it, then notify.
            _isProbeKeyValid.Value.ObservableValue.Value = _validateProbeKey(ProbeKey);
            ProbeKeyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ProbeKey)));
        }

        private ValueProperty<bool> InitializeIsProbeKeyValid()
        {
            // Only read-only adapters have a null validator, and their key is treated as valid.
            bool value = _validateProbeKey?.Invoke(ProbeKey) ?? true;

            // The source stays writable so the setters can push a new validity result, while the
            // property on top is read-only to consumers.
            ObservableValue<bool> observableDataSource = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>()
                .SetValue(value).SetReadOnly(false).BuildResult();

            return (PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>()
                .SetSourceValue(observableDataSource)
                .SetReadOnly()
                .BuildResult());
        }

        #endregion Initializer

        /// <summary>
        /// Equality needs the same runtime type and an equal ProbeKey. Because the setters replace
        /// ProbeKey, the hash changes after an edit, so an adapter must not be edited while it is a
        /// key in a hashed collection.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;

            ProbeAdapter other = (ProbeAdapter)obj;

            return ProbeKey.Equals(other.ProbeKey);
        }

        public override int GetHashCode()
        {
            return ProbeKey.GetHashCode();
        }

        protected void RaiseChanged()
        {
            Changed?.Invoke(this);
        }
    }
}
