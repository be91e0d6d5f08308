/*
 * Mirrors the weld of a business specimen into observable view values. It exposes the weld solid,
 * its end contour and several segment lists, all moved by the business-to-0 matrix, and puts the
 * world matrix into the shared transformation value. Plates and pipes copy their weld, while bars
 * always get an empty weld. Changes come in two ways. Part observers on Shape, SideContour and
 * HasWeld rerun the whole sync. Direct ValueChanged handlers on the current solid and contour redo
 * only that one transform. RegisterWeld keeps at most one subscription of each handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using FoundationCLI.Geometry3D;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Tool;

namespace Minoza.Model.Specimen
{
    internal class SynchronizedSpecimenWeldSolid : SynchronizedSpecimenBase, ITransformableWeldSolid
    {
        /// <summary>
        /// Solid and End are views over these read-only values, which only this class writes.
        /// </summary>
        private readonly BaseUtil.Net.Value.ObservableValue<ISolid> _solidValue;
        public BaseUtil.Net.Value.Presentation.IValueProperty<ISolid> Solid { get; }
        private readonly BaseUtil.Net.Value.ObservableValue<IContour> _endContourValue;
        public BaseUtil.Net.Value.Presentation.IValueProperty<IContour> End { get; }
        /// <summary>
        /// This class gives no side or top contour, so both getters return null.
        /// </summary>
        public BaseUtil.Net.Value.Presentation.IValueProperty<IContour> Side
        {
            get { return null; } }
        public BaseUtil.Net.Value.Presentation.IValueProperty<IContour> Top
        {
            get { return null; }
        }
        /// <summary>
        /// These lists hold segments already moved by the business-to-0 matrix; UpdateSegments
        /// refills them and SetNullWeld empties them.
        /// </summary>
        private readonly LocalObservableList<ISegment> _leftSideSegments;
        private readonly LocalObservableList<ISegment> _rightSideSegments;
        public IObservableReadOnlyList<ISegment> LeftSideSegments
        {
            get { return _leftSideSegments; }
        }
        public IObservableReadOnlyList<ISegment> RightSideSegments
        {
            get { return _rightSideSegments; }
        }
        private readonly LocalObservableList<ISegment> _upperCapSideSegments;
        private readonly LocalObservableList<ISegment> _lowerCapSideSegments;
        private readonly LocalObservableList<ISegment> _leftSideHazSegments;
        public IReadOnlyList<ISegment> LeftSideHazSegments
        {
            get
            {
                return _leftSideHazSegments;
            }
        }
        private readonly LocalObservableList<ISegment> _rightSideHazSegments;
        public IReadOnlyList<ISegment> RightSideHazSegments
        {
            get
            {
                return _rightSideHazSegments;
            }
        }
        public IObservableReadOnlyList<ISegment> UpperCapSideSegments
        {
            get { return _upperCapSideSegments; }
        }
        public IObservableReadOnlyList<ISegment> LowerCapSideSegments
        {
            get { return _lowerCapSideSegments; }
        }
        public readonly BaseUtil.Net.Value.ObservableValue<double> _hazWidth;
        public BaseUtil.Net.Value.IObservableValue<double> HazWidth
        {
            get
            {
                return _hazWidth;
            }
        }
        /// <summary>
        /// These are the observables that currently carry OnSolidValueChanged and
        /// OnContourValueChanged, kept so the handlers can be removed again. They are null while
        /// nothing is subscribed.
        /// </summary>
        private BaseUtil.Net.Value.IObservableValue<ISolid> _registeredSolid;
        private BaseUtil.Net.Value.IObservableValue<IContour> _registeredContour;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="specimen">The owning specimen. Must not be null.</param>
        public SynchronizedSpecimenWeldSolid(BaseUtil.Net.Value.IObservableValue<BusinessCore.Specimen.ISpecimen> specimen)
            : base(specimen)
        {
            // Each builder is disposed at the end of its using block, after the value or property
            // it made has been stored.
            using (var builder = BuilderUtils.CreateObservableValueBuilder<ISolid>(out var solidValueBuilder, NotificationLock))
            {
                _solidValue = solidValueBuilder.Reset()
                    .SetReadOnly(true)
                    .SetValue(null)
                    .BuildResult("Solid_value");
            }

            using (var builder =
                BuilderUtils.CreateValuePropertyBuilder<ISolid>(out var solidPropertyBuilder, NotificationLock))
            {
                Solid = solidPropertyBuilder.Reset()
                    .SetSourceValue(_solidValue)
                    .BuildResult("Solid_property");
            }
            using (var builder = BuilderUtils.CreateObservableValueBuilder<IContour>(out var contourValueBuilder, NotificationLock))
            {
                _endContourValue = contourValueBuilder.Reset()
                    .SetReadOnly(true)
                    .SetValue(null)
                    .BuildResult("End_value");
            }

            using (var builder =
                BuilderUtils.CreateValuePropertyBuilder<IContour>(out var contourPropertyBuilder, NotificationLock))
            {
                End = contourPropertyBuilder.Reset()
                    .SetSourceValue(_endContourValue)
                    .BuildResult("End_property");
            }

            _leftSideSegments = new LocalObservableList<ISegment>();
            _rightSideSegments = new LocalObservableList<ISegment>();
            _leftSideHazSegments = new LocalObservableList<ISegment>();
            _rightSideHazSegments = new LocalObservableList<ISegment>();
            _upperCapSideSegments = new LocalObservableList<ISegment>();
            _lowerCapSideSegments = new LocalObservableList<ISegment>();
            _hazWidth = new BaseUtil.Net.Value.ObservableValue<double>(0);

            // All values and lists are created above, because the sync overrides below write to
            // them.
            Update();
            UpdatePartRegistration();
        }

        /// <summary>
        /// Synchronizes all plate part representations.
        /// </summary>
        /// <param name="plate">Business representation to be synchronized. Must not be null.</param>
        protected override void Update(BusinessCore.Specimen.IPlate plate)
        {
            // The weld is copied in business-to-0 space first, and then the world matrix is
            // published separately.
            UpdateWeld(plate.HasWeld, plate.Weld, GetBusinessTo0TranslationMatrix(plate));
            UpdateMatrix(GetWorldTranslationMatrix(plate));
        }

        /// <summary>
        /// Registers observers on all plate part representations.
        /// </summary>
        /// <param name="plate">Business representation to be observed. Must not be null.</param>
        protected override void Register(BusinessCore.Specimen.IPlate plate)
        {
            // Shape and contour observers are added only while a weld exists. The HasWeld observer
            // is always added, so turning a weld on can set up observation again.
            if (plate.HasWeld.Value)
            {
                AddPartObserver(plate.Weld.Shape, OnWeldShapeChanged);
                AddPartObserver(plate.Weld.SideContour, OnWeldContourChanged);
            }
            AddPartObserver(plate.HasWeld, OnHasWeldChanged);
        }

        /// <summary>
        /// Synchronizes all pipe part representations.
        /// </summary>
        /// <param name="pipe">Business representation to be synchronized. Must not be null.</param>
        protected override void Update(BusinessCore.Specimen.IPipe pipe)
        {
            UpdateWeld(pipe.HasWeld, pipe.Weld, GetBusinessTo0TranslationMatrix(pipe));
            UpdateMatrix(GetWorldTranslationMatrix(pipe));
        }

        /// <summary>
        /// Registers observers on all pipe part representations.
        /// </summary>
        /// <param name="pipe">Business representation to be observed. Must not be null.</param>
        protected override void Register(BusinessCore.Specimen.IPipe pipe)
        {
            if (pipe.HasWeld.Value)
            {
                AddPartObserver(pipe.Weld.Shape, OnWeldShapeChanged);
                AddPartObserver(pipe.Weld.SideContour, OnWeldContourChanged);
            }
            AddPartObserver(pipe.HasWeld, OnHasWeldChanged);
        }

        /// <summary>
        /// Synchronizes all bar part representations.
        /// </summary>
        /// <param name="bar">Business representation to be synchronized. Must not be null.</param>
        protected override void Update(BusinessCore.Specimen.IBar bar)
        {
            // A bar never has a weld, so every weld output is cleared; its Register override adds
            // no observers.
            SetNullWeld();
        }

        /// <summary>
        /// Registers observers on all bar part representations.
        /// </summary>
        /// <param name="bar">Business representation to be observed. Must not be null.</param>
        protected override void Register(BusinessCore.Specimen.IBar bar)
        {
        }

        internal override void DetachFromBusiness()
        {
            // The direct handlers are removed first, so the old solid and contour stop calling
            // into this object once it is detached.
            UnregisterWeld();
            base.DetachFromBusiness();
        }

        /// <summary>
        /// Passing null shapes unsubscribes the handlers and sets Solid and End to null. HazWidth
        /// is not reset here and keeps its last value.
        /// </summary>
        private void SetNullWeld()
        {
            UpdateShapes(null, null, null);
            UpdateMatrix(new TransformationMatrix());
            _leftSideSegments.Clear();
            _rightSideSegments.Clear();
            _upperCapSideSegments.Clear();
            _lowerCapSideSegments.Clear();
            _leftSideHazSegments.Clear();
            _rightSideHazSegments.Clear();
        }

        private void UpdateWeld(BaseUtil.Net.Value.IObservableValue<bool> hasWeld, BusinessCore.Specimen.IWeld weld, TransformationMatrix businessTo0TranslationMatrix)
        {
            // Without a weld, nothing of weld is read, so an absent weld object never has to be
            // touched.
            if (!hasWeld.Value)
            {
                SetNullWeld();
                return;
            }

            UpdateShapes(weld.Shape, weld.SideContour, businessTo0TranslationMatrix);
            UpdateSegments(weld, businessTo0TranslationMatrix);
        }

        private void UpdateShapes(BaseUtil.Net.Value.IObservableValue<ISolid> solid, BaseUtil.Net.Value.IObservableValue<IContour> contour, TransformationMatrix businessTo0TranslationMatrix)
        {
            // Registration must come before the two updates, because they read the fields it just
            // set.
            RegisterWeld(solid, contour);
            UpdateRegisteredSolid(businessTo0TranslationMatrix);
            UpdateRegisteredContour(businessTo0TranslationMatrix);
        }

        private void UpdateSegments(BusinessCore.Specimen.IWeld weld, TransformationMatrix businessTo0TranslationMatrix)
        {
            IReadOnlyList<ISegment> hazLeft = weld.GetLeftSideHazSegments();
            // Swap gets a finished list. ToList forces the lazy translation before the contents
            // are replaced.
            _leftSideHazSegments.Swap(TranslateSegments(hazLeft, businessTo0TranslationMatrix).ToList());
            IReadOnlyList<ISegment> hazRight = weld.GetRightSideHazSegments();
            _rightSideHazSegments.Swap(TranslateSegments(hazRight, businessTo0TranslationMatrix).ToList());
            HazWidth.Value = weld.HazWidth.Value;

            var left = weld.GetLeftSideSegments();
            _leftSideSegments.Swap(TranslateSegments(left, businessTo0TranslationMatrix).ToList());
            var right = weld.GetRightSideSegments();
            _rightSideSegments.Swap(TranslateSegments(right, businessTo0TranslationMatrix).ToList());
            // The cap segments are built from the untranslated left and right lists and then
            // translated once. This keeps their input in the same business frame the weld produced
            // them in.
            List<ISegment> upperCapSegments = TranslateSegments(weld.GetUpperCapSideSegments(left, right), businessTo0TranslationMatrix).ToList();
            _upperCapSideSegments.Swap(upperCapSegments);
            List<ISegment> lowerCapSegments = TranslateSegments(weld.GetLowerCapSideSegments(left, right), businessTo0TranslationMatrix).ToList();
            _lowerCapSideSegments.Swap(lowerCapSegments);
        }

        /// <summary>
        /// The world matrix goes into the transformation value from the base class, separate from
        /// the business-to-0 matrix used on the shapes.
        /// </summary>
        private void UpdateMatrix(TransformationMatrix translationToWorld)
        {
            _transformationMatrix.SetValue(translationToWorld);
        }

        private void UpdateRegisteredSolid(TransformationMatrix businessTo0TranslationMatrix)
        {
            // A missing observable or a null value both give a null solid. For example, after
            // SetNullWeld, Solid is set to null and no Transform call is made.
            ISolid solid = _registeredSolid?.Value?.Transform(businessTo0TranslationMatrix);
            _solidValue.SetValue(solid);
        }

        private void UpdateRegisteredContour(TransformationMatrix businessTo0TranslationMatrix)
        {
            IContour contour = _registeredContour?.Value?.Transform(businessTo0TranslationMatrix);
            _endContourValue.SetValue(contour);
        }

        private void RegisterWeld(BaseUtil.Net.Value.IObservableValue<ISolid> solid, BaseUtil.Net.Value.IObservableValue<IContour> contour)
        {
            // Unsubscribing first means a repeated call with the same observable still leaves only
            // one handler. It also means a null argument clears the old subscription.
            UnregisterWeld();
            if (solid != null)
            {
                solid.ValueChanged += OnSolidValueChanged;
                _registeredSolid = solid;
            }
            if (contour != null)
            {
                contour.ValueChanged += OnContourValueChanged;
                _registeredContour = contour;
            }
        }

        /// <summary>
        /// Each registered observable loses its handler and its field is set to null, so a second
        /// call does nothing.
        /// </summary>
        private void UnregisterWeld()
        {
            if (_registeredSolid != null)
            {
                _registeredSolid.ValueChanged -= OnSolidValueChanged;
                _registeredSolid = null;
            }
            if (_registeredContour != null)
            {
                _registeredContour.ValueChanged -= OnContourValueChanged;
                _registeredContour = null;
            }
        }

        /// <summary>
        /// Only the end contour is transformed again, using the current business-to-0 matrix. The
        /// segments and the world matrix stay as they are.
        /// </summary>
        private void OnContourValueChanged(object sender, EventArgs e)
        {
            UpdateRegisteredContour(GetBusinessTo0TranslationMatrix());
        }

        private void OnSolidValueChanged(object sender, EventArgs e)
        {
            UpdateRegisteredSolid(GetBusinessTo0TranslationMatrix());
        }

        /// <summary>
        /// A new shape or contour object, or a change of HasWeld, reruns the full sync, so
        /// registrations and segment lists are rebuilt.
        /// </summary>
        private void OnWeldShapeChanged(ISolid solid)
        {
            Update();
        }

        private void OnWeldContourChanged(IContour contour)
        {
            Update();
        }

        private void OnHasWeldChanged(bool hasWeld)
        {
            Update();
        }

        /// <summary>
        /// Each segment is transformed and cast back to T, so Transform has to return a T or the
        /// cast throws. The result is lazy and only runs when it is enumerated.
        /// </summary>
        private static IEnumerable<T> TranslateSegments<T>(IEnumerable<T> segments, TransformationMatrix businessTo0TranslationMatrix) where T : ISegment
        {
            return segments.Select(segment => (T)segment.Transform(businessTo0TranslationMatrix));
        }
    }
}
