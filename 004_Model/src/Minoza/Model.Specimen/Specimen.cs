/*
 * Keeps the model view of a plate, pipe or bar specimen synchronized in both directions with an
 * observable business specimen. Each of the three parts holds its own business specimen. Model
 * edits to part type, material or the active part's configuration assign that part's specimen to
 * the observable value. This happens inside a scope that sets _updatingBusinessFromModel and locks
 * the solids' notifications, so the resulting ValueChanged does not reload the model. Changes
 * coming from business give the matching part the result of Clone, switch _partType, look the
 * material up by key, and recompute which part is available for editing. Only the part matching
 * the current part type is active; the other two are kept disabled.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Utilities;
using FoundationCLI.Geometry3D;
using MaterialDataSource;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Diagnostic;
using Minoza.Model.Setup;
using Minoza.Model.Tool;

namespace Minoza.Model.Specimen
{
	/// <summary>
	/// This class manages everything related to specimen, pipes, plates, materials...
	/// </summary>
	public sealed class Specimen : IInternalSpecimen
	{
		#region Default values

		/// <summary>
		/// The part type and material name used until business or the user selects others; the
		/// material name is looked up among the model materials at start-up.
		/// </summary>
		private const string DefaultSerial = "";
		private const PartType DefaultPartType = Minoza.Model.Specimen.PartType.Plate;
		private const string DefaultMaterial = "Steel_Mild";

		#endregion

		#region Fields

		private readonly ChoiceValue<PartType> _partTypeValue;
		private readonly ChoiceProperty<PartType> _partTypeProperty;
		/// <summary>
		/// Backing field for _partTypeValue; it is written directly when syncing from business and
		/// through SetPartType when the user sets the value.
		/// </summary>
		private PartType _partType;
		/// <summary>
		/// The selected entry of _modelMaterials; GetMaterial returns it to the choice value.
		/// </summary>
		private Material _material;
		/// <summary>
		/// Single editable material whose values are copied into the material class of all three
		/// parts' business specimens.
		/// </summary>
		private readonly Material _currentMaterial;
		private readonly IReadOnlyList<Material> _modelMaterials;
		private readonly ChoiceProperty<IMaterial> _materialProperty;
		private readonly ChoiceValue<IMaterial> _materialValue;
		private readonly Plate _plate;
		private readonly Pipe _pipe;
		private readonly Bar _bar;
		/// <summary>
		/// Set while the model pushes a specimen into business, so UpdateSpecimenFromBusiness
		/// ignores the echo.
		/// </summary>
		private bool _updatingBusinessFromModel;

		private readonly DisposableComposite _disposables = new DisposableComposite();
		private readonly ISpecimenFactory _specimenFactory;
		private readonly IObservableValue<Minoza.BusinessCore.Specimen.ISpecimen> _businessSpecimen;
		private readonly MaterialSource _materialSource;
		private readonly SynchronizedSpecimenSolid _synchronizedSpecimenSolid;
		private readonly SynchronizedSpecimenWeldSolid _synchronizedWeldSolid;
		private readonly SynchronizedCustomWeldOverlaySolid _synchronizedCustomWeldOverlay;

		#endregion

		#region Properties and events

		public IChoiceProperty<PartType> PartType => _partTypeProperty;

		public IChoiceProperty<IMaterial> Material => _materialProperty;

		public event EventHandler ConfigurationChanged;

		public IMaterial CurrentMaterial => _currentMaterial;

		public IPlate Plate => _plate;

		public IPipe Pipe => _pipe;

		public IBar Bar => _bar;
		
		public ITransformableSpecimenSolid Geometry2 => _synchronizedSpecimenSolid;

		public ITransformableWeldSolid WeldGeometry => _synchronizedWeldSolid;

		public ICustomWeldOverlay CustomWeldOverlay => _synchronizedCustomWeldOverlay;

		public bool IsAxial()
		{
			return _businessSpecimen.Value.IsAxial();
		}

		public bool IsPlateForPipe => _businessSpecimen.Value.IsPlateForPipe;

		public bool HasWeld
		{
			get
			{
				// A bar never has a weld; for a plate or pipe, the answer comes from that part's
				// own HasWeld value.
				switch ((PartType)PartType.Value)
				{
					case Minoza.Model.Specimen.PartType.Pipe:
						return _pipe.HasWeld.Value;
					case Minoza.Model.Specimen.PartType.Bar:
						return false;
					case Minoza.Model.Specimen.PartType.Plate:
						return _plate.HasWeld.Value;
					default:
						throw new NotSupportedException("Specimen not supported");
				}
			}
		}

		public IWeld Weld
		{
			get
			{
				// Mirrors HasWeld: a bar returns null, and any other enum value throws.
				switch ((PartType)PartType.Value)
				{
					case Minoza.Model.Specimen.PartType.Pipe:
						return _pipe.Weld.Value;
					case Minoza.Model.Specimen.PartType.Bar:
						return null;
					case Minoza.Model.Specimen.PartType.Plate:
						return _plate.Weld.Value;
					default:
						throw new NotSupportedException("Specimen not supported");
				}
			}
		}

		public IInternalPlate InternalPlate => _plate;

		#endregion

		#region Constructor and disposal

		/// <summary>
		/// Initialization order matters: InitializeCurrentMaterial reads _material and
		/// _materialProperty set by InitializeMaterials. Both init methods also read the fields
		/// they receive as out arguments, which works because an out parameter aliases the field.
		/// </summary>
		public Specimen(SpecimenSetup setup, ISpecimenFactory specimenFactory, IObservableValue<Minoza.BusinessCore.Specimen.ISpecimen> businessSpecimen, INotificationLock notificationLock)
		{
			if (specimenFactory == null)
			{
				throw new ArgumentNullException("specimenFactory");
			}
			if (businessSpecimen == null)
			{
				throw new ArgumentNullException("businessSpecimen");
			}
			if (setup == null)
			{
				throw new ArgumentNullException("setup");
			}
			_specimenFactory = specimenFactory;
			_businessSpecimen = businessSpecimen;
			_synchronizedSpecimenSolid = new SynchronizedSpecimenSolid(_businessSpecimen);
			_synchronizedWeldSolid = new SynchronizedSpecimenWeldSolid(_businessSpecimen);
			_synchronizedCustomWeldOverlay = new SynchronizedCustomWeldOverlaySolid(_businessSpecimen);
			_synchronizedCustomWeldOverlay.ApplySetup(setup.CustomOverlay);

			InitializePartType(out _partTypeProperty, out _partTypeValue);
			InitializeMaterials(out _materialSource, out _modelMaterials, out _materialProperty, out _materialValue);
			InitializeCurrentMaterial(out _currentMaterial);
			InitializePlate(out _plate, setup.Plate, notificationLock);
			InitializePipe(out _pipe, setup.Pipe, notificationLock);
			InitializeBar(out _bar, notificationLock);

			// Pulls the initial state from business before subscribing, so this first sync does
			// not go through the event handlers.
			UpdateSpecimenFromBusiness();
			UpdateAvailabilities();

			_businessSpecimen.ValueChanged += OnBusinessSpecimenValueChanged;
			_businessSpecimen.ReadOnlyChanged += OnBusinessSpecimenReadOnlyChanged;

			// Each part's configuration changes are pushed to business only while that part is the
			// active type.
			_plate.ConfigurationChanged += OnModelPlateConfigurationChanged;
			_pipe.ConfigurationChanged += OnModelPipeConfigurationChanged;
			_bar.ConfigurationChanged += OnModelBarConfigurationChanged;
			_currentMaterial.MaterialChanged += OnCurrentMaterialChanged;

			// Added here rather than at creation, after the Initialize methods have already added
			// their own objects.
			_disposables.Add(_synchronizedSpecimenSolid);
			_disposables.Add(_synchronizedWeldSolid);
			_disposables.Add(_synchronizedCustomWeldOverlay);
		}

		public void Dispose()
		{
			// Model materials are disposed here directly, separately from the composite.
			foreach (Material material in _modelMaterials)
			{
				material?.Dispose();
			}
			_disposables.Clear();
		}

		#endregion

		#region Public methods

		public void ApplySetup(SpecimenSetup setup)
		{
			if (setup == null)
			{
				return;
			}
			// Runs first, so the inactive parts return to factory defaults before the setup values
			// are applied to the plate and pipe; the bar takes no setup.
			ResetDefaultSpecimenValue();

			_plate.ApplySetup(setup.Plate);
			_pipe.ApplySetup(setup.Pipe);
			_synchronizedCustomWeldOverlay.ApplySetup(setup.CustomOverlay);
		}

		public SpecimenSetup ExtractSetup()
		{
			// The bar contributes nothing to the extracted setup, matching ApplySetup.
			return new SpecimenSetup
			{
				Pipe = _pipe.ExtractSetup(),
				Plate = _plate.ExtractSetup(),
				CustomOverlay = _synchronizedCustomWeldOverlay.ExtractSetup()
			};
		}

		/// <summary>
		/// The depth is already in meters and is passed through unconverted; only the two cursor
		/// positions are converted, for example 10 mm and 30 mm become 0.01 m and 0.03 m.
		/// </summary>
		public double GetDefectSurfaceAtDepthBetweenCursors(float depthInMeters, INumericProperty<double> scanReference, INumericProperty<double> scanMeasure)
		{
			// if we don't send cursor positions return 0
			if (scanReference == null || scanMeasure == null)
			{
				return 0;
			}

			// convert cursor positions from scan distance unit to meters
			double scanReferenceInMeters = UnitUtils.Convert(scanReference.Value, scanReference.Unit, UnitType.Meter);
			double scanMeasureInMeters = UnitUtils.Convert(scanMeasure.Value, scanMeasure.Unit, UnitType.Meter);

			// call the business code that calculates the result containing cursor positions in meters
			double result = _businessSpecimen.Value.GetDefectSurfaceAtDepthBetweenPoints(depthInMeters, scanReferenceInMeters, scanMeasureInMeters);

			// convert business result to millimeters
			return UnitUtils.Convert(result, UnitType.Meter, UnitType.Millimeter);
		}

		/// <summary>
		/// For a plate only the part type is compared and scanOrientation is ignored. For a pipe or
		/// bar, a null argument does not match a non-null orientation.
		/// </summary>
		public bool ArePartTypeAndScanOrientationEquals(PartType partType, ScanOrientation? scanOrientation)
		{
			if (_partType != partType)
			{
				return false;
			}
			if (_partType == Minoza.Model.Specimen.PartType.Bar && scanOrientation != _bar.ScanOrientation.Value)
			{
				return false;
			}
			if (_partType == Minoza.Model.Specimen.PartType.Pipe && scanOrientation != _pipe.ScanOrientation.Value)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A plate has no scan orientation, so it returns null.
		/// </summary>
		public ScanOrientation? GetScanOrientation()
		{
			if (_partType == Minoza.Model.Specimen.PartType.Pipe)
			{
				return _pipe.ScanOrientation.Value;
			}
			if (_partType == Minoza.Model.Specimen.PartType.Bar)
			{
				return _bar.ScanOrientation.Value;
			}
			return null;
		}

		/// <summary>
		/// Refreshes from business before resubscribing. Each call adds the handlers again, so it
		/// pairs with DetachFromBusiness.
		/// </summary>
		internal void AttachToBusiness()
		{
			UpdateSpecimenFromBusiness();
			UpdateAvailabilities();
			_synchronizedSpecimenSolid.AttachToBusiness();
			_synchronizedWeldSolid.AttachToBusiness();
			_businessSpecimen.ValueChanged += OnBusinessSpecimenValueChanged;
			_businessSpecimen.ReadOnlyChanged += OnBusinessSpecimenReadOnlyChanged;
		}

		internal void DetachFromBusiness()
		{
			_synchronizedSpecimenSolid.DetachFromBusiness();
			_synchronizedWeldSolid.DetachFromBusiness();
			_businessSpecimen.ValueChanged -= OnBusinessSpecimenValueChanged;
			_businessSpecimen.ReadOnlyChanged -= OnBusinessSpecimenReadOnlyChanged;
		}

		public Point ConvertToVolumetricPoint(Point point)
		{
			// Round trip through meters: the point is converted from the display distance unit to
			// meters, then to volumetric coordinates, then back to the display unit.
			return GetConvertedPoint(ConvertToVolumetricPointInMeters(point), UnitUtils.GetConversionFactor(UnitType.Meter, Units.Instance.DistanceUnitType.Value));
		}

		public Point ConvertToVolumetricPointInMeters(Point point)
		{
			// With millimeters as the distance unit the factor is 0.001, so (10, 0, 0) goes to the
			// business converter as (0.01, 0, 0).
			double conversionFactor = UnitUtils.GetConversionFactor(Units.Instance.DistanceUnitType.Value, UnitType.Meter);
			Point convertedPoint = GetConvertedPoint(point, conversionFactor);
			return _businessSpecimen.Value.VolumetricPositionConverter.ConvertToVolumetricPoint(convertedPoint);
		}

		public Point ConvertToSurfacePoint(Point volumetricPoint)
		{
			double conversionFactor = UnitUtils.GetConversionFactor(Units.Instance.DistanceUnitType.Value, UnitType.Meter);
			Point convertedPoint = GetConvertedPoint(volumetricPoint, conversionFactor);
			// Multiplying by the reciprocal, for example 1000 for millimeters, turns the business
			// result from meters back into the display unit.
			return GetConvertedPoint(_businessSpecimen.Value.VolumetricPositionConverter.ConvertToSurfacePoint(convertedPoint), 1 / conversionFactor);
		}

		private static Point GetConvertedPoint(Point point, double conversionFactor)
		{
			return new Point(point.X * conversionFactor, point.Y * conversionFactor, point.Z * conversionFactor);
		}

		#endregion

		#region Internal methods

		private void InitializePartType(out ChoiceProperty<PartType> partTypeProperty, out ChoiceValue<PartType> partTypeValue)
		{
			// All three types are always offered; _partType starts as Plate until business says
			// otherwise.
			var availableItems = new List<PartType>
			{
				Minoza.Model.Specimen.PartType.Bar,
				Minoza.Model.Specimen.PartType.Pipe,
				Minoza.Model.Specimen.PartType.Plate,
			};

			_partType = DefaultPartType;

			// The setter is SetPartType, so a user change updates availabilities and pushes the
			// new active part to business.
			partTypeValue = ValueBuilderPool.Instance
				 .GetChoiceValueBuilderInstance<PartType>(null)
				 .SetAvailableItemsLocal(availableItems)
				 .SetValue(() => _partType, SetPartType)
				 .BuildResult(null);

			// _partTypeValue here is the same storage as the partTypeValue out argument assigned
			// just above.
			partTypeProperty = PropertyBuilderPool.Instance
				.GetChoicePropertyBuilderInstance<PartType>(null)
				.SetSourceValue(_partTypeValue)
				.BuildResult(nameof(PartType));

			partTypeProperty.UpdateDebugInformation(GetType().FullName, "InitializePartType");

			_disposables.Add(partTypeValue);
			_disposables.Add(partTypeProperty);
		}

		private void InitializeMaterials(out MaterialSource materialSource,
				out IReadOnlyList<Material> modelMaterials, 
				out ChoiceProperty<IMaterial> materialProperty,
			out ChoiceValue<IMaterial> materialValue)
		{
			materialSource = new MaterialSource();
			// _materialSource already holds the new source, because it is the field passed as the
			// materialSource out argument.
			modelMaterials = MaterialUtils.CreateModelMaterials(_materialSource);
			_material = MaterialUtils.GetMaterial(modelMaterials, DefaultMaterial);

			materialValue = ValueBuilderPool.Instance
				.GetChoiceValueBuilderInstance<IMaterial>(DiagnosticSingleton.HandlePropertyLogging)
				.SetAvailableItemsLocal(modelMaterials)
				.SetValue(GetMaterial, SetMaterial)
				.BuildResult(null);

			materialProperty = PropertyBuilderPool.Instance
				.GetChoicePropertyBuilderInstance<IMaterial>(DiagnosticSingleton.HandlePropertyLogging)
				.SetSourceValue(_materialValue)
				.BuildResult(nameof(Material));
			
			materialProperty.UpdateDebugInformation(GetType().FullName, "InitializeMaterials");

			_disposables.Add(materialValue);
			_disposables.Add(materialProperty);
		}

		private void InitializeCurrentMaterial(out Material currentMaterial)
		{
			// The builder is initialized from the default material converted to its business form,
			// so the current material starts as a copy of the default.
			IMaterialClassBuilder materialClassBuilder = _businessSpecimen.Value.MaterialClassBuilder;
			BusinessCore.Specimen.Material material = MaterialUtils.ConvertToBusinessMaterial(_material);
			materialClassBuilder.Initialize(material);
			IMaterialClass materialClass = materialClassBuilder.BuildResult();

			// The name is read through the material property, whose getter returns _material set
			// in InitializeMaterials.
			currentMaterial = new Material(materialClass, _materialProperty.Value.Name.Value);
			_disposables.Add(currentMaterial);
		}

		private void InitializePlate(out Plate plate, WeldedPartSetup partSetup, INotificationLock notificationLock)
		{
			// Each part gets its own default business specimen from the factory, separate from the
			// observable one.
			BusinessCore.Specimen.ISpecimen plateSpecimen = _specimenFactory.CreateDefaultPlate();
			plate = new Plate(plateSpecimen, partSetup, notificationLock);
			_disposables.Add(plate);
		}

		private void InitializePipe(out Pipe pipe, WeldedPartSetup partSetup, INotificationLock notificationLock)
		{
			BusinessCore.Specimen.ISpecimen pipeSpecimen = _specimenFactory.CreateDefaultPipe();
			pipe = new Pipe(pipeSpecimen, partSetup, notificationLock);
			_disposables.Add(pipe);
		}

		private void InitializeBar(out Bar bar, INotificationLock notificationLock)
		{
			BusinessCore.Specimen.ISpecimen barSpecimen = _specimenFactory.CreateDefaultBar();
			bar = new Bar(barSpecimen, notificationLock);
			_disposables.Add(bar);
		}

		private void UpdateBusinessSpecimen()
		{
			// Pushes only the active part's specimen; throws for any part type outside the three
			// known ones.
			if (_partTypeProperty.Value == Minoza.Model.Specimen.PartType.Plate)
			{
				ConfigurePlateInBusiness();
			}
			else if (_partTypeProperty.Value == Minoza.Model.Specimen.PartType.Pipe)
			{
				ConfigurePipeInBusiness();
			}
			else if (_partTypeProperty.Value == Minoza.Model.Specimen.PartType.Bar)
			{
				ConfigureBarInBusiness();
			}
			else
			{
				throw new NotSupportedException("Specimen not supported");
			}
		}

		private void SetMaterial(IMaterial material)
		{
			_materialProperty.DebugInformation.DebugName = "Material - Name=" + material.Name.Value;
			// The cast relies on the available items being the model Material instances.
			_material = (Material) material;
			_currentMaterial.SetMaterial(_material, false);
			// All three parts receive the material before the active one is pushed, so switching
			// part type later keeps the same material.
			UpdateBusinessSpecimenMaterial();
			UpdateBusinessSpecimen();
		}

		private void UpdateBusinessSpecimenMaterial()
		{
			ConfigureMaterial(_plate.BusinessSpecimen.Plate.MaterialClass, _currentMaterial);
			ConfigureMaterial(_pipe.BusinessSpecimen.Pipe.MaterialClass, _currentMaterial);
			ConfigureMaterial(_bar.BusinessSpecimen.Bar.MaterialClass, _currentMaterial);
		}

		private static void ConfigureMaterial(IMaterialClass destination, Material source)
		{
			// Copies the bounded values from the model material, along with its key and shear
			// flag.
			destination.Key.Value = source.Key.Value;
			destination.HasShearVelocity.Value = source.HasShearVelocity.Value;
			destination.LongitudinalVelocity.Value = source.LongitudinalWaveVelocityInternal.BoundedValue.Value;
			destination.ShearWaveVelocity.Value = source.ShearWaveVelocityInternal.BoundedValue.Value;
			destination.Density.Value = source.DensityInternal.BoundedValue.Value;
			destination.LongitudinalWaveAttenuationCoefficient.Value = source.LongitudinalWaveAttenuationCoefficientInternal.BoundedValue.Value;
			destination.ShearWaveAttenuationCoefficient.Value = source.ShearWaveAttenuationCoefficientInternal.BoundedValue.Value;
		}

		private IMaterial GetMaterial()
		{
			return _material;
		}

		private ScopeWrapper EnterUpdateBusinessFromModelMode()
		{
			// All three notification locks are taken before the flag is set and released only
			// after it is cleared, inside the revert action.
			IDisposable specimenSolidScope = _synchronizedSpecimenSolid.NotificationLock.GetLockedScope();
			IDisposable weldSolidScope = _synchronizedWeldSolid.NotificationLock.GetLockedScope();
			IDisposable customWeldOverlayScope = _synchronizedCustomWeldOverlay.NotificationLock.GetLockedScope();

			Action action = delegate
			{
				_updatingBusinessFromModel = true;
			};
			Action revert = delegate
			{
				_updatingBusinessFromModel = false;
				specimenSolidScope.Dispose();
				weldSolidScope.Dispose();
				customWeldOverlayScope.Dispose();
			};
			return new ScopeWrapper(action, revert);
		}

		private void UpdateSpecimenFromBusiness()
		{
			// Stops the ValueChanged raised by ConfigureSpecimenInBusiness from reloading the
			// specimen the model just pushed.
			if (_updatingBusinessFromModel)
			{
				return;
			}

			// The active part receives the result of Clone, not the observable's instance; the
			// part type is read from the observable itself.
			BusinessCore.Specimen.ISpecimen specimen = _businessSpecimen.Value.Clone();
			BusinessCore.Specimen.PartType partType = _businessSpecimen.Value.PartType.Value;
			Material previousMaterial = _material;
			using (var notification = new NotifyIfObservableValueChanged<PartType>(_partTypeValue))
			{
				if (partType == BusinessCore.Specimen.PartType.Plate)
				{
					_plate.UpdateBusinessReference(specimen);
					_partType = Minoza.Model.Specimen.PartType.Plate;
					// The material is found by the business material class key, while the current
					// material takes its values from that class and its name from the model
					// material.
					_material = MaterialUtils.GetMaterial(_modelMaterials, _businessSpecimen.Value.Plate.MaterialClass.Key.Value);
					_currentMaterial.SetMaterial(_businessSpecimen.Value.Plate.MaterialClass, false, _material.Name.Value);
				}
				else if (partType == BusinessCore.Specimen.PartType.Pipe)
				{
					_pipe.UpdateBusinessReference(specimen);
					_partType = Minoza.Model.Specimen.PartType.Pipe;
					_material = MaterialUtils.GetMaterial(_modelMaterials, _businessSpecimen.Value.Pipe.MaterialClass.Key.Value);
					_currentMaterial.SetMaterial(_businessSpecimen.Value.Pipe.MaterialClass, false, _material.Name.Value);
				}
				else if (partType == BusinessCore.Specimen.PartType.Bar)
				{
					_bar.UpdateBusinessReference(specimen);
					_partType = Minoza.Model.Specimen.PartType.Bar;
					_material = MaterialUtils.GetMaterial(_modelMaterials, _businessSpecimen.Value.Bar.MaterialClass.Key.Value);
					_currentMaterial.SetMaterial(_businessSpecimen.Value.Bar.MaterialClass, false, _material.Name.Value);
				}
				else
				{
					throw new NotSupportedException("Specimen not supported");
				}
			}
			// Reference comparison; the material value is only re-notified when a different model
			// material was selected.
			if (_material != previousMaterial)
			{
				_materialValue.NotifyValuePropertyChanged();
			}
			UpdateAvailabilities();
		}

		private void UpdateAvailabilities()
		{
			// A read-only business specimen leaves even the active part unavailable; inactive
			// parts are always unavailable.
			bool attributesAreHandledInPart = !_businessSpecimen.IsReadOnly;
			// For example, with Pipe active and business writable, the pipe is enabled and the
			// plate and bar are disabled.
			if (_partTypeProperty.Value == Minoza.Model.Specimen.PartType.Plate)
			{
				_plate.SetAvailability(attributesAreHandledInPart);
				_bar.SetAvailability(false);
				_pipe.SetAvailability(false);
			}
			else if (_partTypeProperty.Value == Minoza.Model.Specimen.PartType.Bar)
			{
				_plate.SetAvailability(false);
				_bar.SetAvailability(attributesAreHandledInPart);
				_pipe.SetAvailability(false);
			}
			else if (_partTypeProperty.Value == Minoza.Model.Specimen.PartType.Pipe)
			{
				_plate.SetAvailability(false);
				_bar.SetAvailability(false);
				_pipe.SetAvailability(attributesAreHandledInPart);
			}
			else
			{
				throw new NotSupportedException("Specimen not supported");
			}
		}

		private void ConfigurePlateInBusiness()
		{
			ConfigureSpecimenInBusiness(_plate.BusinessSpecimen);
		}

		private void ConfigurePipeInBusiness()
		{
			ConfigureSpecimenInBusiness(_pipe.BusinessSpecimen);
		}

		private void ConfigureBarInBusiness()
		{
			ConfigureSpecimenInBusiness(_bar.BusinessSpecimen);
		}

		private void ConfigureSpecimenInBusiness(BusinessCore.Specimen.ISpecimen businessSpecimen)
		{
			// Both the assignment and ConfigurationChanged run while the flag is set and the
			// solids' notifications are locked.
			using (EnterUpdateBusinessFromModelMode())
			{
				_businessSpecimen.Value = businessSpecimen;
				ConfigurationChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Event handlers

		private void OnModelPlateConfigurationChanged()
		{
			// Edits to an inactive part stay local and reach business only once that part becomes
			// the active type.
			if (_partType == Minoza.Model.Specimen.PartType.Plate)
			{
				ConfigurePlateInBusiness();
			}
		}

		private void OnModelPipeConfigurationChanged()
		{
			if (_partType == Minoza.Model.Specimen.PartType.Pipe)
			{
				ConfigurePipeInBusiness();
			}
		}

		private void OnModelBarConfigurationChanged()
		{
			if (_partType == Minoza.Model.Specimen.PartType.Bar)
			{
				ConfigureBarInBusiness();
			}
		}

		private void OnCurrentMaterialChanged()
		{
			// A material edit is copied to all three parts before the active part is pushed.
			UpdateBusinessSpecimenMaterial();
			UpdateBusinessSpecimen();
		}

		private void SetPartType(PartType partType)
		{
			// The field is set before UpdateAvailabilities and UpdateBusinessSpecimen, since both
			// read the part type through the property.
			_partType = partType;
			UpdateAvailabilities();
			UpdateBusinessSpecimen();
		}

		private void OnBusinessSpecimenValueChanged(object sender, EventArgs e)
		{
			UpdateSpecimenFromBusiness();
		}

		private void OnBusinessSpecimenReadOnlyChanged(object sender, EventArgs e)
		{
			UpdateAvailabilities();
		}

		// We reset only part where we have received new specimen from business
		// E.g. received plate => reset pipe and rod
		// It can happen that the new received specimen has some unexpected value (e.g. outer diameter)
		// and to not have problem if we set back the specimen type from plate to pipe
		// we do a reset with pipe with default value
		private void ResetDefaultSpecimenValue()
		{
			// Decides which parts to reset using the part type currently held by the observable
			// business specimen; the part of that type keeps its values.
			BusinessCore.Specimen.PartType receiptedPartType = _businessSpecimen.Value.PartType.Value;
			if (receiptedPartType == BusinessCore.Specimen.PartType.Plate)
			{
				_pipe.UpdateBusinessReference(_specimenFactory.CreateDefaultPipe());
				_bar.UpdateBusinessReference(_specimenFactory.CreateDefaultBar());
			}
			else if (receiptedPartType == BusinessCore.Specimen.PartType.Pipe)
			{
				_plate.UpdateBusinessReference(_specimenFactory.CreateDefaultPlate());
				_bar.UpdateBusinessReference(_specimenFactory.CreateDefaultBar());
			}
			else if (receiptedPartType == BusinessCore.Specimen.PartType.Bar)
			{
				_plate.UpdateBusinessReference(_specimenFactory.CreateDefaultPlate());
				_pipe.UpdateBusinessReference(_specimenFactory.CreateDefaultPipe());
			}
			else
			{
				// Any part type other than plate, pipe or bar is rejected before any part is
				// reset.
				throw new NotSupportedException("Specimen not supported");
			}
		}

		#endregion
	}
}
