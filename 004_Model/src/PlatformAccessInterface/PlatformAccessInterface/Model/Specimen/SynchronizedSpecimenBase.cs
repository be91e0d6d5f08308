/*
 * Keeps a presentation-side view of a business specimen in step with it, following three levels in
 * turn: the observable specimen, the part type of the current specimen, then the fields of the
 * current part (plate, pipe or bar). Subclasses supply Register overloads that subscribe part
 * fields through AddPartObserver, and Update overloads that recompute presented values; the base
 * picks which overload to call from PartType. Each change at a higher level tears down and
 * rebuilds the subscriptions below it: a new specimen re-subscribes PartType, and a new part type
 * drops all part observers before registering the new part. The depth-offset matrices map between
 * the business frame and a frame shifted by half the plate thickness, the pipe outer radius or the
 * bar radius.
 */
using System;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using FoundationCLI.Geometry3D;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.Layout;
using System.Collections.Generic;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// Derived classes must implement all six Register/Update overloads, since
    /// UpdatePartRegistration and Update(PartType) dispatch to them for every supported part type.
    /// </summary>
    internal abstract class SynchronizedSpecimenBase : IDisposable
    {
        #region Fields
        /// <summary>
        /// Specimen whose PartType event is currently subscribed; it is null only before the first
        /// RegisterSpecimen or after UnregisterSpecimen, and every part-type lookup in this class
        /// reads through it.
        /// </summary>
        private BusinessCore.Specimen.ISpecimen _registeredSpecimen;
        /// <summary>
        /// Read-only observable that subclasses set to the world translation; it is the source of
        /// the TransformationMatrix property.
        /// </summary>
        protected readonly ObservableValue<TransformationMatrix> _transformationMatrix;
        protected readonly IObservableValue<BusinessCore.Specimen.ISpecimen> Specimen;
        /// <summary>
        /// One closure per part observer, each removing the exact handler delegate that
        /// AddPartObserver attached; UnregisterPart runs and clears them.
        /// </summary>
        private readonly List<Action> _partsObserverUnsubscriptions;
        private readonly DistanceTransformationMatrixConverter _distanceTransformationMatrixConverter;
        #endregion

        #region Properties

        /// <summary>
        /// Presented view of _transformationMatrix, passed through a
        /// DistanceTransformationMatrixConverter created for millimetres.
        /// </summary>
        public IValueProperty<TransformationMatrix> TransformationMatrix { get; }
                                              
        /// <summary>
        /// Bound to the current plate's or pipe's Thickness on each part registration, and set to
        /// null for a bar.
        /// </summary>
        public IBoundedValue<double> Thickness { get; private set; }

        /// <summary>
        /// Read from the pipe's ScanOrientation only when the part is registered; a later
        /// orientation change does not refresh it until registration runs again.
        /// </summary>
        public bool IsPipeAxial { get; private set; }

        internal NotificationLock NotificationLock { get; }
        #endregion


        #region C'tors

        /// <summary>
        /// Specimen.Value must be non-null here, because RegisterSpecimen subscribes to its
        /// PartType right away; this constructor registers no part observers, which is left to
        /// derived constructors or AttachToBusiness.
        /// </summary>
        protected SynchronizedSpecimenBase(IObservableValue<BusinessCore.Specimen.ISpecimen> specimen)
        {
            Specimen = specimen;
            _partsObserverUnsubscriptions = new List<Action>();
            NotificationLock = new NotificationLock(PropertyBuilderPool.Instance.NotificationLock);

            _distanceTransformationMatrixConverter = new DistanceTransformationMatrixConverter(UnitType.Millimeter);

            // Both values are built with this instance's NotificationLock, so they share the lock
            // that Update(PartType) takes.
            using (BuilderUtils.CreateObservableValueBuilder(out ObservableValueBuilder<TransformationMatrix> observableValueBuilder, NotificationLock))
                _transformationMatrix = observableValueBuilder
                    .SetValue(new TransformationMatrix())
                    .SetReadOnly(true)
                    .BuildResult("TransformationMatrix_Value");
            using (BuilderUtils.CreateValuePropertyBuilder(out ValuePropertyBuilder<TransformationMatrix> valuePropertyBuilder, NotificationLock))
                TransformationMatrix = valuePropertyBuilder
                    .SetSourceValue(_transformationMatrix)
                    .SetConverter(_distanceTransformationMatrixConverter)
                    .BuildResult("TransformationMatrix_Property");

            RegisterSpecimen();

            Specimen.ValueChanged += OnSpecimenChanged;
        }

        #endregion

        /// <summary>
        /// Each overload is called with the registered specimen's part for its current part type;
        /// Register overloads should subscribe via AddPartObserver so UnregisterPart can remove
        /// them.
        /// </summary>
        protected abstract void Update(BusinessCore.Specimen.IPlate plate);
        protected abstract void Register(BusinessCore.Specimen.IPlate plate);
        protected abstract void Update(BusinessCore.Specimen.IPipe pipe);
        protected abstract void Register(BusinessCore.Specimen.IPipe pipe);
        protected abstract void Update(BusinessCore.Specimen.IBar bar);
        protected abstract void Register(BusinessCore.Specimen.IBar bar);

        #region Methods
        /// <summary>
        /// Rebuilds all three levels of subscription and pushes current values, the same sequence
        /// as OnSpecimenChanged, then re-adds the specimen handler.
        /// </summary>
        internal virtual void AttachToBusiness()
        {
            RegisterSpecimen();
            UpdatePartRegistration();
            Update();
            Specimen.ValueChanged += OnSpecimenChanged;
        }

        /// <summary>
        /// Reverses AttachToBusiness by dropping the PartType handler, all part observers and the
        /// specimen handler; values already presented are left as they are.
        /// </summary>
        internal virtual void DetachFromBusiness()
        {
            UnregisterSpecimen();
            UnregisterPart();
            Specimen.ValueChanged -= OnSpecimenChanged;
        }
        
        /// <summary>
        /// Only the converter is released here; event subscriptions are removed by
        /// DetachFromBusiness, not by disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _distanceTransformationMatrixConverter?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Recomputes presented values for the registered specimen's current part type, so
        /// _registeredSpecimen must be set.
        /// </summary>
        protected void Update()
        {
            Update(_registeredSpecimen.PartType.Value);
        }
        protected void UpdatePartRegistration()
        {
            UpdatePartRegistration(_registeredSpecimen.PartType.Value);
        }

        /// <summary>
        /// Old part observers are removed first, so switching from plate to pipe leaves no plate
        /// field still triggering updates; an unknown part type throws NotSupportedException after
        /// the old observers are already gone.
        /// </summary>
        protected void UpdatePartRegistration(BusinessCore.Specimen.PartType partType)
        {
            UnregisterPart();
            // Reset here so only the pipe case can leave it true.
            IsPipeAxial = false;

            switch (partType)
            {
                case BusinessCore.Specimen.PartType.Plate:
                    Register(_registeredSpecimen.Plate);
                    Thickness = _registeredSpecimen.Plate.Thickness;
                    break;
                case BusinessCore.Specimen.PartType.Pipe:
                    Register(_registeredSpecimen.Pipe);
                    Thickness = _registeredSpecimen.Pipe.Thickness;
                    IsPipeAxial = _registeredSpecimen.Pipe.ScanOrientation.Value == BusinessCore.Specimen.ScanOrientation.Axial;
                    break;
                case BusinessCore.Specimen.PartType.Bar:
                    Register(_registeredSpecimen.Bar);
                    Thickness = null;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        protected void Update(BusinessCore.Specimen.PartType partType)
        {
            // The subclass update runs while the NotificationLock scope is held, and the using
            // block releases it even if the overload throws.
            using (NotificationLock.GetLockedScope())
            {
                switch (partType)
                {
                    case BusinessCore.Specimen.PartType.Plate:
                        Update(_registeredSpecimen.Plate);
                        break;
                    case BusinessCore.Specimen.PartType.Pipe:
                        Update(_registeredSpecimen.Pipe);
                        break;
                    case BusinessCore.Specimen.PartType.Bar:
                        Update(_registeredSpecimen.Bar);
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// The handler reads observableValue.Value at the moment of each change, not at
        /// subscription time; the same delegate instance is captured in the unsubscription closure,
        /// which is what lets -= remove it.
        /// </summary>
        protected void AddPartObserver<T>(IObservableValue<T> observableValue, Action<T> actionToCall)
        {
            EventHandler action = (sender, args) => actionToCall(observableValue.Value);
            observableValue.ValueChanged += action;
            _partsObserverUnsubscriptions.Add(() => observableValue.ValueChanged -= action);
        }

        #endregion

        #region Specimen <-> Part Matrices
        protected TransformationMatrix GetBusinessTo0TranslationMatrix()
        {
            return GetBusinessTo0TranslationMatrix(_registeredSpecimen.PartType.Value);
        }

        /// <summary>
        /// Picks the depth offset from the registered specimen's part; an unsupported part type
        /// throws NotSupportedException.
        /// </summary>
        protected TransformationMatrix GetBusinessTo0TranslationMatrix(BusinessCore.Specimen.PartType partType)
        {
            switch (partType)
            {
                case BusinessCore.Specimen.PartType.Plate:
                    return GetBusinessTo0TranslationMatrix(_registeredSpecimen.Plate);
                case BusinessCore.Specimen.PartType.Pipe:
                    return GetBusinessTo0TranslationMatrix(_registeredSpecimen.Pipe);
                case BusinessCore.Specimen.PartType.Bar:
                    return GetBusinessTo0TranslationMatrix(_registeredSpecimen.Bar);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Moves the plate along depth by half its thickness; for thickness 10 the vector is (0, 0,
        /// 5).
        /// </summary>
        protected static TransformationMatrix GetBusinessTo0TranslationMatrix(BusinessCore.Specimen.IPlate plate)
        {
            return GetTranslationMatrix(0, 0, plate.Thickness.Value / 2);
        }

        protected static TransformationMatrix GetBusinessTo0TranslationMatrix(BusinessCore.Specimen.IPipe pipe)
        {
            return GetTranslationMatrix(0, 0, pipe.OuterRadius.Value);
        }

        protected static TransformationMatrix GetBusinessTo0TranslationMatrix(BusinessCore.Specimen.IBar bar)
        {
            return GetTranslationMatrix(0, 0, bar.Radius.Value);
        }

        /// <summary>
        /// Inverse of the business-to-0 translation: thickness 10 gives (0, 0, -5), so applying
        /// both returns to the original position.
        /// </summary>
        protected static TransformationMatrix GetWorldTranslationMatrix(BusinessCore.Specimen.IPlate plate)
        {
            return GetTranslationMatrix(0, 0, -(plate.Thickness.Value / 2));
        }

        /// <summary>
        /// For a pipe with outer radius 50 the vector is (0, 0, -50), cancelling the +50 from
        /// GetBusinessTo0TranslationMatrix(IPipe).
        /// </summary>
        protected static TransformationMatrix GetWorldTranslationMatrix(BusinessCore.Specimen.IPipe pipe)
        {
            return GetTranslationMatrix(0, 0, -pipe.OuterRadius.Value);
        }

        protected static TransformationMatrix GetWorldTranslationMatrix(BusinessCore.Specimen.IBar bar)
        {
            return GetTranslationMatrix(0, 0, -bar.Radius.Value);
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// A replaced specimen needs all three steps in this order: PartType is re-subscribed on
        /// the new specimen, its part's observers are registered, and only then are values
        /// recomputed from it.
        /// </summary>
        private void OnSpecimenChanged(object sender, EventArgs e)
        {
            RegisterSpecimen();
            UpdatePartRegistration();
            Update();
        }

        private void RegisterSpecimen()
        {
            // Unsubscribing first keeps at most one PartType handler attached, removing it from
            // the specimen being replaced.
            UnregisterSpecimen();

            // Specimen.Value is dereferenced on the next line, so a null specimen fails here.
            _registeredSpecimen = Specimen.Value;
            _registeredSpecimen.PartType.ValueChanged += OnPartTypeChanged;
        }

        private void UnregisterSpecimen()
        {
            if (_registeredSpecimen == null)
                return;

            _registeredSpecimen.PartType.ValueChanged -= OnPartTypeChanged;
            _registeredSpecimen = null;
        }

        /// <summary>
        /// The part type is read once and used for both steps, so registration and update work on
        /// the same part.
        /// </summary>
        private void OnPartTypeChanged(object sender, EventArgs e)
        {
            BusinessCore.Specimen.PartType partType = _registeredSpecimen.PartType.Value;
            UpdatePartRegistration(partType);
            Update(partType);
        }

        private void UnregisterPart()
        {
            foreach (Action unsubscriber in _partsObserverUnsubscriptions)
            {
                unsubscriber();
            }
            // Cleared so a later UnregisterPart does not run the same removals again.
            _partsObserverUnsubscriptions.Clear();
        }

        /// <summary>
        /// The arguments fill the vector's three components in order; every caller here passes zero
        /// scan and index offsets, so only depth moves.
        /// </summary>
        private static TransformationMatrix GetTranslationMatrix(double scanOffset, double indexOffset,
                                                                    double depthOffset)
        {
            return FoundationCLI.Geometry3D.TransformationMatrix.CreateTranslation(new Vector(scanOffset, indexOffset, depthOffset));
        }


        #endregion
    }
}
