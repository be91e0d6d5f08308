using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Diagnostic;
using Minoza.Model.File;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.Specimen
{
	/// <summary>
	/// Represents a part of a <see cref="Specimen"/>, that is used for UT inspection.
	/// </summary>
	public sealed class Weld : IWeld, IDisposable
	{
		#region fields

		/// <summary>
		/// The current part thickness as defined by <see cref="Part.Thickness"/>.
		/// </summary>
		private readonly IBoundedValue<double> _specimenThickness;

		/// <summary>
		/// The weld busines with synchronized values with the GUI.
		/// </summary>
		private Minoza.BusinessCore.Specimen.IWeld _businessWeld;

		/// <summary>
		/// The weld type as defined by <see cref="IPart.Type"/>.
		/// </summary>
		private readonly ConvertibleChoiceProperty<BusinessCore.Specimen.WeldType, WeldType> _weldType;

		/// <summary>
		/// The weld symmetry as defined by <see cref="IWeld.Symmetry"/>.
		/// </summary>
		private readonly ConvertibleChoiceProperty<BusinessCore.Specimen.WeldSymmetry, WeldSymmetry> _weldSymmetry;

		/// <summary>
		/// The offset as defined by <see cref="IWeld.Offset"/>.
		/// </summary>
		private readonly NumericProperty<double> _offset;

		/// <summary>
		/// The haz width as defined by <see cref="IWeld.HazWidth"/>.
		/// </summary>
		private readonly NumericProperty<double> _hazWidth;

		/// <summary>
		/// The upper cap as defined by <see cref="IWeld.UpperCap"/>.
		/// </summary>
		private readonly WeldCap _upperCap;

		/// <summary>
		/// The lower cap as defined by <see cref="IWeld.LowerCap"/>.
		/// </summary>
		private readonly WeldCap _lowerCap;

		/// <summary>
		/// The fill as defined by <see cref="IWeld.Fill"/>.
		/// </summary>
		private readonly AngularWeldSection _fill;

		/// <summary>
		/// The hot pass as defined by <see cref="IWeld.HotPass"/>.
		/// </summary>
		private readonly AngularWeldSection _hotPass;

		/// <summary>
		/// Preserve land for cross penetration as defined by <see cref="IWeld.LandForCrossPenetration"/>.
		/// </summary>
		private readonly WeldSection _landForCrossPenetration;

		/// <summary>
		/// The root as defined by <see cref="IWeld.Root"/>.
		/// </summary>
		private readonly AngularWeldSection _root;

		/// <summary>
		/// The value of the property <see cref="HasRoot"/>.
		/// </summary>
		private readonly ObservableValue<bool> _hasRootValue;

		/// <summary>
		/// The value of the property <see cref="HasOffset"/>.
		/// </summary>
		private readonly ObservableValue<bool> _hasOffsetValue;

		/// <summary>
		/// Determines whether the weld has an offset as defined by <see cref="IWeld.HasOffset"/>.
		/// </summary>
		private readonly ValueProperty<bool> _hasOffset;

		/// <summary>
		/// Determines whether the weld has a root as defined by <see cref="IWeld.HasRoot"/>.
		/// </summary>
		private readonly ValueProperty<bool> _hasRoot;

		/// <summary>
		/// The weld type as defined by <see cref="IWeld.Type"/>.
		/// </summary>
		private readonly ChoiceProperty<WeldTemplateType> _template;

		/// <summary>
		/// The weld type from <see cref="WeldTemplateType"/> enum
		/// </summary>
		private WeldTemplateType _weldTemplateType;
		#endregion

		#region properties
		/// <summary>
		/// The templates.
		/// </summary>
		private readonly LocalObservableList<WeldTemplateType> _templates;

		/// <summary>
		/// Occurs when a change has been made to the weld configuration (type, symmetry, offset, root...)
		/// </summary>
		/// <remarks>
		/// Does not occurs when a section change as it can be handled using <see cref="Section.ConfigurationChanged"/>.
		/// </remarks>
		internal event Action ConfigurationChanged;
		#endregion

		#region IWeld

		/// <summary>
		/// See <see cref="IPart.Type"/>.
		/// </summary>
		public IChoiceProperty<WeldType> Type
		{
			get
			{
				return _weldType;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.Symmetry"/>.
		/// </summary>
		public IChoiceProperty<WeldSymmetry> Symmetry
		{
			get
			{
				return _weldSymmetry;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.Offset"/>.
		/// </summary>
		public INumericProperty<double> Offset
		{
			get
			{
				return _offset;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.HazWidth"/>.
		/// </summary>
		public INumericProperty<double> HazWidth
		{
			get
			{
				return _hazWidth;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.UpperCap"/>.
		/// </summary>
		public IWeldCap UpperCap
		{
			get
			{
				return _upperCap;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.LowerCap"/>.
		/// </summary>
		public IWeldCap LowerCap
		{
			get
			{
				return _lowerCap;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.Fill"/>.
		/// </summary>
		public IAngularWeldSection Fill
		{
			get
			{
				return _fill;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.HotPass"/>.
		/// </summary>
		public IAngularWeldSection HotPass
		{
			get
			{
				return _hotPass;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.LandForCrossPenetration"/>.
		/// </summary>
		public IWeldSection LandForCrossPenetration
		{
			get
			{
				return _landForCrossPenetration;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.Root"/>.
		/// </summary>
		public IAngularWeldSection Root
		{
			get
			{
				return _root;
			}
		}

		/// <summary>
		/// Determines whether the value of the property <see cref="Offset"/> must be used to compute beam propagation.
		/// </summary>
		public IValueProperty<bool> HasOffset
		{
			get
			{
				return _hasOffset;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.HasRoot"/>.
		/// </summary>
		public IValueProperty<bool> HasRoot
		{
			get
			{
				return _hasRoot;
			}
		}

		/// <summary>
		/// See <see cref="IWeld.Template"/>.
		/// </summary>
		public IChoiceProperty<WeldTemplateType> Template
		{
			get
			{
				return _template;
			}
		}

		#endregion

		#region methods
		/// <summary>
		/// Initializes a new instance of the <see cref="Weld"/> class.
		/// </summary>
		/// <param name="businessWeld"> The corresponding weld within BusinessCore. </param>
		/// <param name="specimenThickness"> The specimen current thickness. </param>
		/// <param name="setup"> The setup used for the initialization. </param>
		/// <param name="notificationLock"> A preventdor of notifications. </param>
		public Weld(Minoza.BusinessCore.Specimen.IWeld businessWeld, IBoundedValue<double> specimenThickness, WeldSetup setup, INotificationLock notificationLock)
		{
			if (businessWeld == null)
			{
				throw new ArgumentNullException("businessWeld");
			}
			if (specimenThickness == null)
			{
				throw new ArgumentNullException("specimenThickness");
			}
			if (setup == null)
			{
				throw new ArgumentNullException("setup");
			}
			if (notificationLock == null)
			{
				throw new ArgumentNullException("notificationLock");
			}

			_specimenThickness = specimenThickness;
			_businessWeld = businessWeld;

			// Recover the weld type as used in the GUI
			var weldTemplate = WeldTemplateCollection.FromParameters(ModelEnumsConverter.WeldTypeConverter.ConvertBack(businessWeld.Type.Value), setup.HasOffset, setup.HasRoot);
			// The starting template is inferred from the business weld type together with the
			// offset and root flags of the setup.
			_weldTemplateType = weldTemplate.Type;

			// Create the weld type
			_weldType = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.Specimen.WeldType, Model.Specimen.WeldType>(DiagnosticSingleton.HandlePropertyLogging).
				SetSourceValue(businessWeld.Type).
				SetReadonly(true).
				SetConverter(ModelEnumsConverter.WeldTypeConverter).BuildResult("Type_Property");
			_weldType.UpdateDebugInformation(this.GetType().FullName, ".ctor");

			// Create the weld symmetry
			_weldSymmetry = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.Specimen.WeldSymmetry, WeldSymmetry>(DiagnosticSingleton.HandlePropertyLogging).
				SetSourceValue(businessWeld.Symmetry).
				SetConverter(ModelEnumsConverter.WeldSymmetryConverter).BuildResult("Symmetry_Property");
			_weldSymmetry.UpdateDebugInformation(this.GetType().FullName, ".ctor");

			// Create HasOffset value and property
			_hasOffsetValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging).
				SetValue(setup.HasOffset).BuildResult("HasOffset_Value");
			// HasOffset and HasRoot are read-only views. They change only through _hasOffsetValue
			// and _hasRootValue, from a setup or a template.
			_hasOffset = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging).
				SetSourceValue(_hasOffsetValue).
				SetReadOnly(true).BuildResult("HasOffset_Property");

			// Create HasRoot value and property
			_hasRootValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging).
				SetValue(setup.HasRoot).BuildResult("HasRoot_Value");
			_hasRoot = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging).
				SetSourceValue(_hasRootValue).
				SetReadOnly(true).BuildResult("HasRoot_Property");

			// Create the offset
			_offset = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging).
				SetSourceValue(businessWeld.Offset).
				AddUnitParameters(UnitType.Millimeter, new double[] { 0.01, 0.1, 1, 10 }, 1.0, 2).
                AddUnitParameters(UnitType.Inch, new double[] { 0.001, 0.05, 0.5, 1 }, 0.5, 3).
                SetUnit(Units.Instance.DistanceUnitType.ChoiceValue).
				SetReadonly(!setup.HasOffset).BuildResult("Offset_Property");
			_offset.UpdateDebugInformation(this.GetType().FullName, ".ctor");

			// Create the Haz width
			_hazWidth = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging).
				SetSourceValue(businessWeld.HazWidth).
				AddUnitParameters(UnitType.Millimeter, new double[] { 0.01, 0.1, 1, 10 }, 1.0, 2).
				AddUnitParameters(UnitType.Inch, new double[] { 0.001, 0.05, 0.5, 1 }, 0.05, 3).
				SetUnit(Units.Instance.DistanceUnitType.ChoiceValue).
				SetReadonly(false).BuildResult("HazWidth_Property");
			_hazWidth.UpdateDebugInformation(this.GetType().FullName, ".ctor");

			// Create caps
			_upperCap = new WeldCap(businessWeld.UpperCap);
			_lowerCap = new WeldCap(businessWeld.LowerCap);

			// Create sections
			_fill = new AngularWeldSection(businessWeld.Fill, notificationLock);
			_hotPass = new AngularWeldSection(businessWeld.HotPass, notificationLock);
			_landForCrossPenetration = new WeldSection(businessWeld.LandForCrossPenetration, notificationLock);
			_root = new AngularWeldSection(businessWeld.Root, notificationLock);
			// The root is locked when the setup has no root.
			_root.SetReadOnly(!setup.HasRoot);

			// Create Templates
			_templates = new LocalObservableList<WeldTemplateType>(Enum.GetValues(typeof(WeldTemplateType)).Cast<WeldTemplateType>().ToList());
			// Trims the full enum list to match the current scan orientation before the template
			// choice is built on it.
			UpdateWeldTemplates();

			// Create template
			var templateValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<WeldTemplateType>(null).Reset().
				SetAvailableItemsExternal(_templates).
				SetValue(() => _weldTemplateType, SetTemplate).BuildResult("Template_Value");
			_template = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<WeldTemplateType>(null).Reset().
				SetSourceValue(templateValue).BuildResult("Template_Property");
			_template.UpdateDebugInformation(this.GetType().FullName, ".ctor");

			// Register to modification events
			RegisterToEvents();

			// Update read only properties depending on weld type
			UpdateReadOnly(_weldTemplateType == WeldTemplateType.PIPE_WELD_WITH_ROOT_INTERNAL_SCAN);
		}

		/// <summary>
		/// Updates weld template based on PipeScanOriention property.
		/// </summary>
		private void UpdateWeldTemplates()
		{
			// The internal-scan pipe template is offered only when the scan orientation is
			// INTERNAL. A missing orientation counts as not internal. The Contains checks keep the
			// list free of duplicates and avoid removing an absent item.
			if (!_businessWeld.PipeScanOriention.HasValue || _businessWeld.PipeScanOriention != BusinessCore.Specimen.ScanOrientation.INTERNAL)
			{
				if (_templates.Contains(WeldTemplateType.PIPE_WELD_WITH_ROOT_INTERNAL_SCAN))
				{
					_templates.Remove(WeldTemplateType.PIPE_WELD_WITH_ROOT_INTERNAL_SCAN);
				}
			}
			else if (!_templates.Contains(WeldTemplateType.PIPE_WELD_WITH_ROOT_INTERNAL_SCAN))
			{
				_templates.Add(WeldTemplateType.PIPE_WELD_WITH_ROOT_INTERNAL_SCAN);
			}
		}

		/// <summary>
		/// Update properties read only state according to the current weld template.
		/// </summary>
		/// <param name="isReadOnly"> If true, set all to read only. Otherwise, set all to editable. </param>
		private void UpdateReadOnly(bool isReadOnly)
		{
			_fill.SetReadOnly(isReadOnly);
			_hotPass.SetReadOnly(isReadOnly);
			_landForCrossPenetration.SetReadOnly(isReadOnly);
			// The root is read-only when the weld has no root, whatever the template. The
			// non-short-circuit | gives the same result as ||.
			_root.SetReadOnly(!_hasRoot.Value | isReadOnly);
			// The HAZ width and both caps stay editable under every template.
			_hazWidth.IsReadOnly = false;
            _upperCap.SetReadOnly(false);
            _lowerCap.SetReadOnly(false);
		}

		/// <summary>
		/// Dispose all its owned properties.
		/// </summary>
		public void Dispose()
		{
			// Unsubscribes first, while _businessWeld still refers to the weld that holds the
			// subscription.
			UnregisterFromEvents();
			_weldType?.Dispose();
			_weldSymmetry?.Dispose();
			_offset?.Dispose();
			_hazWidth?.Dispose();
			_fill?.Dispose();
			_hotPass?.Dispose();
			_landForCrossPenetration?.Dispose();
			_root?.Dispose();
			_hasOffset?.Dispose();
			_hasRoot?.Dispose();
			_template?.Dispose();
		}

		/// <summary>
		/// Applies the informations contained within a setup.
		/// </summary>
		/// <param name="setup"> The setup to apply. </param>
		internal void ApplySetup(WeldSetup setup)
		{
			_hasOffsetValue.Value = setup.HasOffset;
			_hasRootValue.Value = setup.HasRoot;
			// Keeps the editability of the offset and root in step with the flags just set.
			_offset.IsReadOnly = !setup.HasOffset;
			_root.SetReadOnly(!setup.HasRoot);
			
			// A template stored in the setup wins. Otherwise it is inferred from the weld type and
			// the offset and root flags just applied.
			if (setup.WeldTemplateType.HasValue)
			{
				this._weldTemplateType = SetupEnumsConverter.Convert(setup.WeldTemplateType.Value);
			}
			else
			{
				UpdateWeldTemplateType();
			}

			// Update read only properties depending on weld type
			UpdateReadOnly(_weldTemplateType == WeldTemplateType.PIPE_WELD_WITH_ROOT_INTERNAL_SCAN);
		}

		/// <summary>
		/// Compose the setup from the current configuration
		/// </summary>
		/// <returns> The setup of the current configuration. </returns>
		internal WeldSetup ExtractSetup()
		{
			return new WeldSetup()
			{
				HasOffset = this.HasOffset.Value,
				HasRoot = this.HasRoot.Value,
				WeldTemplateType = SetupEnumsConverter.Convert(_weldTemplateType)
			};
		}

		/// <summary>
		/// Synchronizes the new configuration of the business weld.
		/// </summary>
		/// <param name="businessWeld"> The new configuration. </param>
		internal void UpdateBusinessWeld(Minoza.BusinessCore.Specimen.IWeld businessWeld)
		{
			// Detaches the shape handler from the old business weld, so it no longer calls back,
			// before switching to the new one. The handler is attached again at the end.
			UnregisterFromEvents();
			_businessWeld = businessWeld;

			// Update weld properties
			_weldType.ChoiceValue = businessWeld.Type;
			_weldSymmetry.ChoiceValue = businessWeld.Symmetry;
			_offset.BoundedValue = businessWeld.Offset;
			_hazWidth.BoundedValue = businessWeld.HazWidth;

			// Update caps
			_upperCap.UpdateFromBusiness(businessWeld.UpperCap);
			_lowerCap.UpdateFromBusiness(businessWeld.LowerCap);

			// Update sections
			_fill.UpdateBusinessAngularWeldSection(businessWeld.Fill);
			_hotPass.UpdateBusinessAngularWeldSection(businessWeld.HotPass);
			_landForCrossPenetration.UpdateBusinessWeldSection(businessWeld.LandForCrossPenetration);
			_root.UpdateBusinessAngularWeldSection(businessWeld.Root);

			// Register to relevant events
			RegisterToEvents();
		}

		/// <summary>
		/// Register to the various events.
		/// </summary>
		private void RegisterToEvents()
		{
			_businessWeld.Shape.ValueChanged += OnShapeChanged;
		}

		/// <summary>
		/// Unregister to the various events.
		/// </summary>
		private void UnregisterFromEvents()
		{
			// Tolerates a missing shape so that Dispose and UpdateBusinessWeld do not throw.
			if (_businessWeld?.Shape != null)
			{
				_businessWeld.Shape.ValueChanged -= OnShapeChanged;
			}
		}

		/// <summary>
		/// Applies the specified template.
		/// </summary>
		/// <param name="template"> The template to apply. </param>
		private void ApplyTemplate(WeldTemplate template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			// Make all sections editable while the template is applied
			UpdateReadOnly(false);
			// Checks the height ratios before any section value is written. A template whose
			// sections add up to more than the thickness is rejected here.
			ValidateTemplateHeightRatios(template);

			// Apply template to the weld type
			SetWeldTypeFromTemplate(template);

			// Apply template to the land
			SetLandSectionFromTemplate(template);
			// With no land in the template, nothing is taken off the thickness when the hot pass
			// and root heights are computed. The value is in thickness units, like the land height
			// set just above.
			double landValue = template.LandForCrossPenetrationHeight ?? 0.0;

			// Apply template to the fill
			SetFillSectionFromTemplate(template);

			// Apply template to the hot pass
			SetHotPassSectionFromTemplate(template, landValue);

			// Apply template to the root
			SetRootSectionFromTemplate(template, landValue);

			// Apply template to the offset
			SetOffsetFromTemplate(template);

			// Apply template to the haz
			SetDefaultHazWidth();

			// Apply template to the caps
			SetCapHeightFromTemplate(template);

			SetDefaultUpperCapWidth();
			SetDefaultLowerCapWidth();

			// Reset readonly
			UpdateReadOnly(_weldTemplateType == WeldTemplateType.PIPE_WELD_WITH_ROOT_INTERNAL_SCAN);
		}

		/// <summary>
		/// Validates that the template total height ratio is less than 100%.
		/// </summary>
		/// <exception cref="InvalidOperationException"> If the total height is higher than 1. </exception>
		private static void ValidateTemplateHeightRatios(WeldTemplate template)
		{
			// A total of exactly 1.0 (100%) is accepted.
			if (template.TotalHeightRatio > 1.0)
			{
				throw new InvalidOperationException($"The total height of all sections must lower or equal to 100% (current: { template.TotalHeightRatio * 100.0 }%).");
			}
		}

		/// <summary>
		/// Sets value to <see cref="_businessWeld"/> <see cref="Weld.Type"/>.
		/// </summary>
		private void SetWeldTypeFromTemplate(WeldTemplate template)
		{
			// Writes to the business weld. _weldType follows it as its read-only source.
			_businessWeld.Type.Value = ModelEnumsConverter.WeldTypeConverter.Convert(template.WeldType);
		}

		/// <summary>
		/// Sets values to <see cref="_fill"/>.
		/// </summary>
		/// <param name="template"> The template to use to set this property. </param>
		/// <exception cref="InvalidOperationException"> 
		/// If the weld type template property is not matching the weld busines type property.
		/// Or if the value is readonly and has not been zeroed out (i.g. the angle must be zeroed out).
		/// </exception>
		private void SetFillSectionFromTemplate(WeldTemplate template)
		{
			// Throws if the business weld type has not been switched to the template type yet.
			if (_businessWeld.Type.Value != ModelEnumsConverter.WeldTypeConverter.Convert(template.WeldType))
			{
				throw new InvalidOperationException("Business weld type must be changed before setting section values.");
			}

			// Set Angle
			if (template.FillAngle != null)
			{
				_fill.Angle.Value = template.FillAngle.Value;
			}
			else if (!BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(_businessWeld.Fill.Angle.Value, 0))
			{
				if (_businessWeld.Fill.Angle.IsReadOnly)
				{
					throw new InvalidOperationException("Business value is readonly and has not been zeroed out.");
				}

				_fill.Angle.Value = 0;
			}
		}

		/// <summary>
		/// Sets value to <see cref="_hotPass"/>.
		/// </summary>
		/// <param name="template"> The template to use to set this property. </param>
		/// <exception cref="InvalidOperationException"> 
		/// If the weld type template property is not matching the weld busines type property.
		/// Or if the value is readonly and has not been zeroed out (i.g. the angle must be zeroed out).
		/// </exception>
		private void SetHotPassSectionFromTemplate(WeldTemplate template, double templatedLandValue)
		{
			if (_businessWeld.Type.Value != ModelEnumsConverter.WeldTypeConverter.Convert(template.WeldType))
			{
				throw new InvalidOperationException("Business weld type must be changed before setting section values.");
			}

			// Set angle
			if (template.HotPassAngle != null)
			{
				_hotPass.Angle.Value = template.HotPassAngle.Value;
			}
			else if (!BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(_businessWeld.HotPass.Angle.Value, 0))
			{
				if (_businessWeld.HotPass.Angle.IsReadOnly)
				{
					throw new InvalidOperationException("Business value is readonly and has not been zeroed out.");
				}

				_hotPass.Angle.Value = 0;
			}

			// Set height.
			if (template.HotPassHeightRatio != null)
			{
				// The hot pass height is a share of the thickness left after the land. For
				// example, with a thickness of 20, a land of 2 and a ratio of 0.3, the height is
				// 0.3 * 18 = 5.4, in thickness units, before conversion to the section unit.
				double height = template.HotPassHeightRatio.Value * (_specimenThickness.Value - templatedLandValue); // Ratio of part thickness minus land.
				_hotPass.Height.Value = UnitUtils.Convert(height, _specimenThickness.Unit, _hotPass.Height.Unit);
			}
			else if (!BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(_businessWeld.HotPass.Height.Value, 0))
			{
				if (_businessWeld.HotPass.Height.IsReadOnly)
				{
					throw new InvalidOperationException("Business value is readonly and has not been zeroed out.");
				}

				_hotPass.Height.Value = 0;
			}
		}

		/// <summary>
		/// Sets value to <see cref="_landForCrossPenetration"/>.
		/// </summary>
		/// <param name="template"> The template to use to set this property. </param>
		/// <exception cref="InvalidOperationException"> 
		/// If the weld type template property is not matching the weld busines type property.
		/// Or if the value is readonly and has not been zeroed out (i.g. the angle must be zeroed out).
		/// </exception>
		private void SetLandSectionFromTemplate(WeldTemplate template)
		{
			if (_businessWeld.Type.Value != ModelEnumsConverter.WeldTypeConverter.Convert(template.WeldType))
			{
				throw new InvalidOperationException("Business weld type must be changed before setting section values.");
			}

			// Set height.
			if (template.LandForCrossPenetrationHeight != null)
			{
				// The template land height is taken as being in the specimen thickness unit.
				_landForCrossPenetration.Height.Value = UnitUtils.Convert(template.LandForCrossPenetrationHeight.Value, _specimenThickness.Unit, _landForCrossPenetration.Height.Unit);
			}
			else if (!BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(_businessWeld.LandForCrossPenetration.Height.Value, 0))
			{
				// Unlike the fill and hot pass checks, this reads the read-only flag of the model
				// section, not of the business value.
				if (_landForCrossPenetration.Height.IsReadOnly)
				{
					throw new InvalidOperationException("Business value is readonly and has not been zeroed out.");
				}

				_landForCrossPenetration.Height.Value = 0;
			}
		}

		/// <summary>
		/// Sets value to <see cref="_root"/> and <see cref="_hasRootValue"/>.
		/// </summary>
		/// <param name="template"> The template to use to set this property. </param>
		/// <param name="templatedLandValue"> Value of land from templates. </param>
		private void SetRootSectionFromTemplate(WeldTemplate template, double templatedLandValue)
		{
			// Update has root value
			_hasRootValue.SetValue(template.HasRoot);

			// Set read only to false temporarily to allow value setting.
			_root.SetReadOnly(false);

			// Set angle
			_root.Angle.Value = template.RootAngle.GetValueOrDefault(0.0);

			// Set height
			double height = template.RootHeightRatio.GetValueOrDefault(0.0) * (_specimenThickness.Value - templatedLandValue); // Ratio of part thickness minus land.
			_root.Height.Value = UnitUtils.Convert(height, _specimenThickness.Unit, _root.Height.Unit);

			// Reset read only depending on HasRoot property.
			_root.SetReadOnly(!template.HasRoot);
		}

		/// <summary>
		/// Sets value to <see cref="_hasOffset"/>, <see cref="_offset"/>.
		/// </summary>
		/// <param name="template"> The template to use to set this property. </param>
		private void SetOffsetFromTemplate(WeldTemplate template)
		{
			_hasOffsetValue.SetValue(template.HasOffset);

			// Set read only to false temporarily to allow value setting.
			_offset.IsReadOnly = false;
			// The template offset is in millimeters. It is written even when the template has no
			// offset (as 0 if null), and then locked.
			_offset.Value = UnitUtils.Convert(template.Offset.GetValueOrDefault(0.0), UnitType.Millimeter, _offset.Unit);

			// Reset read only depending on HasOffset property.
			_offset.IsReadOnly = !template.HasOffset;
		}
		private void SetDefaultHazWidth()
		{
			// The HAZ width is a quarter of the thickness, but never less than 6 mm. For example,
			// 40 gives 10 and 16 gives 6 (4 is raised to 6).
			_hazWidth.Value = UnitUtils.Convert(Math.Max(6.0, _specimenThickness.Value * 0.25), UnitType.Millimeter, _hazWidth.Unit);
		}

		/// <summary>
		/// Update caps configuration according to template (heights).
		/// </summary>
		/// <param name="template"> The template to use. </param>
		private void SetCapHeightFromTemplate(WeldTemplate template)
		{
			_upperCap.SetCapHeightFromTemplate(template);
			_lowerCap.SetCapHeightFromTemplate(template);
		}

		/// <summary>
		/// Sets <see cref="_upperCap"/> <see cref="Section.Width"/> property.
		/// </summary>
		private void SetDefaultUpperCapWidth()
		{
			// Compute geometry
			// Compute left of right most points
			// Upper cap setting
			IReadOnlyList<ISegment> leftSegments = _businessWeld.GetLeftSideSegments();
			IReadOnlyList<ISegment> rightSegments = _businessWeld.GetRightSideSegments();
			// Without segments on both sides there is no span to measure, so the width is 0.
			if (!leftSegments.Any() || !rightSegments.Any())
			{
				_upperCap.Width.Value = 0.0;
				return;
			}

			// The starting points are the ones with the smallest Z, taken to be the top of each
			// side.
			Point leftMostPoint = FindStartSegmentPoint(leftSegments);
			Point rightMostPoint = FindStartSegmentPoint(rightSegments);

			double hazMillimeterWidth = UnitUtils.Convert(_hazWidth.Value, _hazWidth.Unit, UnitType.Millimeter);
			// Half of the distance in Y between the topmost left and right points, widened by one
			// HAZ width on each side. For example, with left Y = -4 mm, right Y = 4 mm and a HAZ
			// of 6 mm, the width is (8 + 12) / 2 = 10 mm. This reads _hazWidth, so
			// SetDefaultHazWidth must run first.
			double initialMillimeterWidth = (rightMostPoint.Y - leftMostPoint.Y + hazMillimeterWidth * 2.0) / 2.0;
			_upperCap.Width.Value = UnitUtils.Convert(initialMillimeterWidth, UnitType.Millimeter, _upperCap.Width.Unit);
		}

		/// <summary>
		/// Sets <see cref="_lowerCap"/> <see cref="Section.Width"/> property.
		/// </summary>
		private void SetDefaultLowerCapWidth()
		{
			// Compute geometry
			// Compute left of right most points
			// Lower cap setting
			IReadOnlyList<ISegment> leftSegments = _businessWeld.GetLeftSideSegments();
			IReadOnlyList<ISegment> rightSegments = _businessWeld.GetRightSideSegments();
			if (!leftSegments.Any() || !rightSegments.Any())
			{
				_lowerCap.Width.Value = 0.0;
				return;
			}

			Point leftMostPoint = FindEndSegmentPoint(leftSegments);
			Point rightMostPoint = FindEndSegmentPoint(rightSegments);

			double hazMillimeterWidth = UnitUtils.Convert(_hazWidth.Value, _hazWidth.Unit, UnitType.Millimeter);
			// Same rule as the upper cap, but it uses the lowest points (largest Z). For example,
			// with left Y = -2 mm, right Y = 2 mm and a HAZ of 6 mm, the width is (4 + 12) / 2 = 8
			// mm.
			double initialMillimeterWidth = (rightMostPoint.Y - leftMostPoint.Y + hazMillimeterWidth * 2.0) / 2.0;
			_lowerCap.Width.Value = UnitUtils.Convert(initialMillimeterWidth, UnitType.Millimeter, _lowerCap.Width.Unit);
		}

		/// <summary>
		/// Find the first point of a segments list.
		/// </summary>
		/// <param name="segments"> The segments list. </param>
		/// <returns> The point with the smallest Z coordinate. </returns>
		public static Point FindStartSegmentPoint(IReadOnlyList<ISegment> segments)
		{
			List<Point> points = new List<Point>();
			foreach (ISegment segment in segments)
			{
				points.Add(segment.FirstPoint);
				points.Add(segment.SecondPoint);
			}

			// The result is the default Point when segments is empty, so the cap width methods
			// check for empty lists first. On equal Z, OrderBy is stable, so the earlier point
			// wins.
			return points.OrderBy(p => p.Z).FirstOrDefault();
		}

		/// <summary>
		/// Find the last point of a segments list.
		/// </summary>
		/// <param name="segments"> The segments list. </param>
		/// <returns> The point with the largest Z coordinate. </returns>
		public static Point FindEndSegmentPoint(IReadOnlyList<ISegment> segments)
		{
			List<Point> points = new List<Point>();
			foreach (ISegment segment in segments)
			{
				points.Add(segment.FirstPoint);
				points.Add(segment.SecondPoint);
			}

			// On equal Z, the earlier point wins. An empty list gives the default Point.
			return points.OrderByDescending(p => p.Z).FirstOrDefault();
		}

		internal void SetTemplate(WeldTemplateType templateType)
		{
			// Set before ApplyTemplate, whose last step reads _weldTemplateType to restore the
			// read-only state.
			_weldTemplateType = templateType;
			var template = WeldTemplateCollection.FromType(templateType);
			ApplyTemplate(template);
		}
		private void UpdateWeldTemplateType()
		{
			// For any other weld type, _weldTemplateType is left unchanged.
			switch (Type.Value)
			{
				case WeldType.SIMPLE:
					if (HasOffset.Value)
					{
						_weldTemplateType = HasRoot.Value ? WeldTemplateType.SIMPLE_OFFSET_WITH_ROOT : WeldTemplateType.SIMPLE_OFFSET_NO_ROOT;
					}
					else if (_template.Value == WeldTemplateType.PIPE_WELD_WITH_ROOT_INTERNAL_SCAN)
					{
						// The internal-scan template is kept only for a simple weld without offset
						// that already uses it. _template reads _weldTemplateType, so this tests
						// the current template.
						_weldTemplateType = WeldTemplateType.PIPE_WELD_WITH_ROOT_INTERNAL_SCAN;
					}
					else
					{
						_weldTemplateType = HasRoot.Value ? WeldTemplateType.SIMPLE_WITH_ROOT : WeldTemplateType.SIMPLE_NO_ROOT;
					}
					break;
				case WeldType.LIMITED_ACCESSIBILITY:
					_weldTemplateType = HasRoot.Value ? WeldTemplateType.LIMITED_ACCESSIBILITY_WITH_ROOT : WeldTemplateType.LIMITED_ACCESSIBILITY_NO_ROOT;
					break;
			}
		}
		#endregion

		#region event delegate
		/// <summary>
		/// Called when the business weld shape value has changed.
		/// </summary>
		/// <remarks>
		/// Forward the event to all listeners.
		/// </remarks>
		private void OnShapeChanged(object sender, EventArgs e)
		{
			// The available templates depend on the scan orientation, so they are refreshed before
			// listeners are told.
			UpdateWeldTemplates();
			ConfigurationChanged?.Invoke();
		}
		#endregion
	}
}
