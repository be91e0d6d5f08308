/*
 * Presents the registered specimen's part as a solid plus a world matrix. Each part Update
 * overload transforms the business shape by the business-to-0 translation into the Solid value,
 * and sets the base matrix to the opposite world translation. Register overloads hook shape and
 * dimension changes back to a full Update. UpdateSolid(Perspective) stores a perspective under
 * which a radially scanned pipe seen from the Index perspective is drawn as the pipe's plate, and
 * this is flagged on the specimen through IsPlateForPipe.
 */
using System;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using FoundationCLI.Geometry3D;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.Layout;

namespace Minoza.Model.Specimen
{
    internal class SynchronizedSpecimenSolid : SynchronizedSpecimenBase, ITransformableSpecimenSolid
    {
        #region Fields
        /// <summary>
        /// Read-only source behind Solid; it starts null and is replaced on every part update.
        /// </summary>
        private readonly ObservableValue<ISolid> _solidValue;
        #endregion

        #region Properties

        #region Plate
        /// <summary>
        /// End, Side and Top always return null here; only Solid is filled.
        /// </summary>
        public IValueProperty<IContour> End => null;
        public IValueProperty<IContour> Side => null;
        public IValueProperty<ISolid> Solid { get; }
        public IValueProperty<IContour> Top => null;
        #endregion


        #endregion


        #region C'tors

        /// <summary>
        /// Values are pushed before part observers are registered, and _perspective still holds its
        /// default at this point, so the pipe branch runs with that default.
        /// </summary>
        public SynchronizedSpecimenSolid(IObservableValue<BusinessCore.Specimen.ISpecimen> specimen)
            : base(specimen)
        {
            using (BuilderUtils.CreateObservableValueBuilder(out ObservableValueBuilder<ISolid> observableValueBuilder, NotificationLock))
                _solidValue = observableValueBuilder
                    .Reset()
                    .SetReadOnly(true)
                    .SetValue(null)
                    .BuildResult("Solid_value");
            using (BuilderUtils.CreateValuePropertyBuilder(out ValuePropertyBuilder<ISolid> valuePropertyBuilder, NotificationLock))
                Solid = valuePropertyBuilder
                    .Reset()
                    .SetSourceValue(_solidValue)
                    .BuildResult("Solid_property");

            Update();
            UpdatePartRegistration();
        }

        #endregion
        /// <summary>
        /// Remembered so that later updates triggered by part observers keep the same pipe-as-plate
        /// choice.
        /// </summary>
        Perspective _perspective;
        public void UpdateSolid(Perspective perspective)
        {
            _perspective = perspective;

            // Cleared first so the flag is true only when the pipe-as-plate branch below is taken.
            Specimen.Value.IsPlateForPipe = false;

            if (perspective == Perspective.Index && 
                Specimen.Value.PartType.Value == BusinessCore.Specimen.PartType.Pipe &&
                Specimen.Value.Pipe.ScanOrientation.Value == BusinessCore.Specimen.ScanOrientation.Radial)
            {
                Specimen.Value.IsPlateForPipe = true;
                // Calls the plate overload directly, so this path is not wrapped in the
                // NotificationLock scope that Update(PartType) takes.
                Update(Specimen.Value.Pipe.Plate);
            }
            else
            {
                Update();
            }
            // Re-registration rebuilds part observers for the current part type; these call
            // Update(), which reaches the same branch through the stored _perspective.
            UpdatePartRegistration();
        }

        #region ISpecimenPresenter Members

        #region ImplementationHelpers

        protected override void Update(BusinessCore.Specimen.IPlate plate)
        {
            UpdateSolid(plate.Shape.Value, GetBusinessTo0TranslationMatrix(plate));
            UpdateMatrix(GetWorldTranslationMatrix(plate));
        }

        protected override void Register(BusinessCore.Specimen.IPlate plate)
        {
            AddPartObserver(plate.Shape, OnSpecimenShapeChanged);
            AddPartObserver(plate.Length, OnSpecimenDimenssionChanged);
            AddPartObserver(plate.Width, OnSpecimenDimenssionChanged);
            AddPartObserver(plate.Thickness, OnSpecimenDimenssionChanged);
        }

        /// <summary>
        /// Repeats the radial and Index test with the stored _perspective, so observer-driven
        /// updates keep showing the pipe's plate; otherwise a pipe with outer radius 50 gets its
        /// solid shifted by (0, 0, 50) and a world matrix of (0, 0, -50).
        /// </summary>
        protected override void Update(BusinessCore.Specimen.IPipe pipe)
        {
            Specimen.Value.IsPlateForPipe = false;

            // A null pipe leaves the solid and the matrix untouched, with the flag already
            // cleared.
            if (pipe == null)
                return;

            if (_perspective == Perspective.Index &&
                Specimen.Value.Pipe.ScanOrientation.Value == BusinessCore.Specimen.ScanOrientation.Radial)
            {
                Specimen.Value.IsPlateForPipe = true;
                UpdateSolid(pipe.Plate.Shape.Value, GetBusinessTo0TranslationMatrix(pipe.Plate));
                UpdateMatrix(GetWorldTranslationMatrix(pipe.Plate));
                return;
            }
            UpdateSolid(pipe.Shape.Value, GetBusinessTo0TranslationMatrix(pipe));
            UpdateMatrix(GetWorldTranslationMatrix(pipe));
        }

        protected override void Register(BusinessCore.Specimen.IPipe pipe)
        {
            AddPartObserver(pipe.Shape, OnSpecimenShapeChanged);
            AddPartObserver(pipe.Length, OnSpecimenDimenssionChanged);
            AddPartObserver(pipe.OuterRadius, OnSpecimenDimenssionChanged);
            AddPartObserver(pipe.Thickness, OnSpecimenDimenssionChanged);
        }

        protected override void Update(BusinessCore.Specimen.IBar bar)
        {
            UpdateSolid(bar.Shape.Value, GetBusinessTo0TranslationMatrix(bar));
            UpdateMatrix(GetWorldTranslationMatrix(bar));
        }

        protected override void Register(BusinessCore.Specimen.IBar bar)
        {
            AddPartObserver(bar.Shape, OnSpecimenShapeChanged);
            AddPartObserver(bar.Length, OnSpecimenDimenssionChanged);
            AddPartObserver(bar.Radius, OnSpecimenDimenssionChanged);
        }

        #endregion

        #region View Solvers

        /// <summary>
        /// The result of Transform becomes the new Solid value; businessSolid must be non-null.
        /// </summary>
        private void UpdateSolid(ISolid businessSolid, TransformationMatrix translationTo0)
        {
            ISolid solid = businessSolid.Transform(translationTo0);
            _solidValue.SetValue(solid);
        }

        private void UpdateMatrix(TransformationMatrix translationToWorld)
        {
            _transformationMatrix.SetValue(translationToWorld);
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Both handlers ignore the passed value and recompute everything from the current part
        /// type.
        /// </summary>
        private void OnSpecimenShapeChanged(ISolid solid)
        {
            Update();
        }

        private void OnSpecimenDimenssionChanged(double value)
        {
            Update();
        }
        #endregion

        #endregion
    }
}
