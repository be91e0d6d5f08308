/*
 * Holds a specimen material as a set of presentation properties: key, name, longitudinal and shear
 * wave velocity, a has-shear flag, density, and the two wave attenuation coefficients, all built
 * with one shared notification lock. The public constructors load the properties from a business
 * material, either by wrapping its observable values or by copying plain numbers into default
 * values and making the properties read-only. The SetMaterial overloads convert incoming values
 * into each property's current unit and write them while per-property notifications are muted,
 * then raise MaterialChanged at most once. While the has-shear flag is false, the shear velocity
 * property reads from a fixed zero value; the real shear source is kept aside and swapped back
 * when the flag turns true.
 */
namespace Minoza.Model.Specimen;

using System;
using System.ComponentModel;
using BaseUtil;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;


/// <summary>
/// 材料类
/// </summary>
internal sealed class Material : IMaterial
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public Material(Minoza.BusinessCore.Specimen.IMaterialClass businessMaterial, string name)
        : this(businessMaterial.Key, name, businessMaterial.LongitudinalVelocity, businessMaterial.ShearWaveVelocity
            , businessMaterial.HasShearVelocity, businessMaterial.Density, businessMaterial.LongitudinalWaveAttenuationCoefficient, businessMaterial.ShearWaveAttenuationCoefficient)
    {
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public Material(Minoza.BusinessCore.Specimen.Material businessMaterial, string name)
        : this(null, name, null, null, null, null, null, null)
    {
        // The private constructor was given nulls, so every property starts on a default value
        // built here; these writes replace those defaults with the business material's numbers.
        _key.Value = businessMaterial.Key;

        _longitudinalWaveVelocity.BoundedValue.Value = businessMaterial.LongitudinalWaveVelocity;
        // The flag is written before the shear velocity so that, if it changes, its handler can
        // move the shear property onto its stored source first. When the flag is false, the shear
        // value keeps its default.
        _hasShearVelocity.Value = businessMaterial.HasShearVelocity;
        if (_hasShearVelocity.Value)
        {
            _shearWaveVelocity.BoundedValue.Value = businessMaterial.ShearWaveVelocity;
        }

        // The attenuation coefficients are copied whether or not the material has shear.
        _density.BoundedValue.Value = businessMaterial.Density;
        _longitudinalWaveAttenuationCoefficient.BoundedValue.Value = businessMaterial.LongitudinalWaveAttenuationCoefficient;
        _shearWaveAttenuationCoefficient.BoundedValue.Value = businessMaterial.ShearWaveAttenuationCoefficient;

        // Once loaded, every property except the name is locked against edits.
        _key.IsReadOnly = true;
        _longitudinalWaveVelocity.IsReadOnly = true;
        _shearWaveVelocity.IsReadOnly = true;
        _hasShearVelocity.IsReadOnly = true;
        _density.IsReadOnly = true;
        _longitudinalWaveAttenuationCoefficient.IsReadOnly = true;
        _shearWaveAttenuationCoefficient.IsReadOnly = true;
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    private Material(IObservableValue<string> keyValue
        , string name
        , IBoundedValue<double> longitudinalValue
        , IBoundedValue<double> shearValue
        , IObservableValue<bool> hasShearVelocityValue
        , IBoundedValue<double> densityValue
        , IBoundedValue<double> longitudinalWaveAttenuationCoefficientValue
        , IBoundedValue<double> shearWaveAttenuationCoefficientValue)
    {
        // The lock must exist before the Initialize calls, because each property builder below is
        // given it.
        _notificationLock = new NotificationLock(null);

        // The null checks inside each Initialize method let the business-material constructor pass
        // nulls and get default values.
        InitializeKey(out _key, keyValue);
        InitializeName(out _name, name);
        InitializeLongitudinalVelocity(out _longitudinalWaveVelocity, longitudinalValue);
        // This has to run before InitializeShearVelocity, which reads _hasShearVelocity.Value to
        // decide whether to hide the supplied shear value.
        InitializeHasShearVelocity(out _hasShearVelocity, hasShearVelocityValue);
        InitializeShearVelocity(out _shearWaveVelocity, out _businessShearVelocity, shearValue);
        InitializeDensity(out _density, densityValue);
        InitializeLongitudinalWaveAttenuationCoefficient(out _longitudinalWaveAttenuationCoefficient, longitudinalWaveAttenuationCoefficientValue);
        InitializeShearWaveAttenuationCoefficient(out _shearWaveAttenuationCoefficient, shearWaveAttenuationCoefficientValue);

        // Value changes on these sources raise MaterialChanged. The name is not subscribed, so
        // renaming alone does not raise it.
        _key.PropertyChanged += OnParameterPropertyChanged;
        _longitudinalWaveVelocity.BoundedValue.PropertyChanged += OnParameterPropertyChanged;
        _shearWaveVelocity.BoundedValue.PropertyChanged += OnParameterPropertyChanged;
        // The flag has its own handler, which swaps the shear velocity's source instead of raising
        // MaterialChanged.
        _hasShearVelocity.PropertyChanged += OnHasShearWaveVelocityPropertyChanged;
        _density.PropertyChanged += OnParameterPropertyChanged;
        _longitudinalWaveAttenuationCoefficient.PropertyChanged += OnParameterPropertyChanged;
        _shearWaveAttenuationCoefficient.PropertyChanged += OnParameterPropertyChanged;
    }

    #region Presentation
    /// <summary>
    /// 材料键
    /// </summary>
    public IValueProperty<string> Key
    {
        get { return _key; }
    }

    /// <summary>
    /// 材料名称
    /// </summary>
    public IValueProperty<string> Name
    {
        get { return _name; }
    }

    /// <summary>
    /// 纵波声速，只读，不可以直接修改
    /// </summary>
    public INumericProperty<double> LongitudinalWaveVelocity
    {
        get { return _longitudinalWaveVelocity; }
    }

    /// <summary>
    /// 横波声速，只读，不可以直接修改
    /// </summary>
    public INumericProperty<double> ShearWaveVelocity
    {
        get { return _shearWaveVelocity; }
    }

    /// <summary>
    /// 纵波衰减系数，只读，不可以直接修改
    /// </summary>
    public INumericProperty<double> LongitudinalWaveAttenuationCoefficient
    {
        get { return _longitudinalWaveAttenuationCoefficient; }
    }

    /// <summary>
    /// 横波衰减系数，只读，不可以直接修改
    /// </summary>
    public INumericProperty<double> ShearWaveAttenuationCoefficient
    {
        get { return _shearWaveAttenuationCoefficient; }
    }

    /// <summary>
    /// 是否有横波声速，只读，不可以直接修改
    /// </summary>
    public IValueProperty<bool> HasShearVelocity
    {
        get { return _hasShearVelocity; }
    }

    /// <summary>
    /// 密度，只读，不可以直接修改
    /// </summary>
    public INumericProperty<double> Density
    {
        get { return _density; }
    }

    /// <summary>
    /// 材料变化事件
    /// </summary>
    public event Action MaterialChanged;

    /// <summary>
    /// The internal accessors return the concrete NumericProperty type rather than the interface
    /// that the public properties expose.
    /// </summary>
    internal NumericProperty<double> LongitudinalWaveVelocityInternal
    {
        get { return _longitudinalWaveVelocity; }
    }

    internal NumericProperty<double> ShearWaveVelocityInternal
    {
        get { return _shearWaveVelocity; }
    }

    internal NumericProperty<double> DensityInternal
    {
        get { return _density; }
    }

    internal NumericProperty<double> LongitudinalWaveAttenuationCoefficientInternal
    {
        get { return _longitudinalWaveAttenuationCoefficient; }
    }

    internal NumericProperty<double> ShearWaveAttenuationCoefficientInternal
    {
        get { return _shearWaveAttenuationCoefficient; }
    }
    #endregion

    #region Private
    /// <summary>
    /// 初始化key
    /// </summary>
    private void InitializeKey(out ValueProperty<string> keyProperty, IObservableValue<string> keyValue)
    {
        // With no source value supplied, a fresh observable string is built so the key property
        // always has a source.
        if (ReferenceEquals(null, keyValue))
        {
            keyValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>().SetValue("").BuildResult();
        }
        using (BuilderUtils.CreateValuePropertyBuilder<string>(out var builder, _notificationLock))
        {
            keyProperty = builder.SetSourceValue(keyValue).BuildResult();
        }
    }

    /// <summary>
    /// 初始化名字
    /// </summary>
    private void InitializeName(out ValueProperty<string> nameProperty, string name)
    {
        var nameValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>().SetValue(name).BuildResult();

        using (BuilderUtils.CreateValuePropertyBuilder<string>(out var builder, _notificationLock))
        {
            nameProperty = builder.SetSourceValue(nameValue).BuildResult();
        }
    }

    /// <summary>
    /// 初始化纵波声速
    /// </summary>
    private void InitializeLongitudinalVelocity(out NumericProperty<double> longitudinalVelocityProperty, IBoundedValue<double> longitudinalValue)
    {
        // Each velocity, density and attenuation default below starts at 0, bounded only by
        // double.MinValue and double.MaxValue.
        const double DefaultValue = 0;

        if (ReferenceEquals(null, longitudinalValue))
        {
            longitudinalValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                .SetUnitType(UnitType.Velocity).SetValue(DefaultValue).BuildResult();
        }

        // The builder is created inside a using block, so it is disposed as soon as the property
        // has been built.
        using (BuilderUtils.CreateNumericPropertyBuilder<double>(out var builder, _notificationLock))
        {
            // Registers display parameters for the velocity and slowness-ratio unit types and
            // starts in the currently chosen velocity unit. The string passed to BuildResult names
            // the property.
            longitudinalVelocityProperty = builder.SetSourceValue(longitudinalValue).AddUnitParameters(UnitType.Velocity, new double[] { 0.1, 1.0, 10.0, 100.0 }, 1.0, 1)
                .AddUnitParameters(UnitType.SlownessRatio, new double[] { 0.0001, 0.001, 0.01, 0.1 }, 0.01, 4).SetUnit(Units.Instance.VelocityUnitType.ChoiceValue).BuildResult("LongitudinalVelocity");
            longitudinalVelocityProperty.UpdateDebugInformation(GetType().FullName, "InitializeLongitudinalVelocity");
        }
    }
    /// <summary>
    /// 初始化横波声速
    /// </summary>
    private void InitializeShearVelocity(out NumericProperty<double> shearVelocityProperty
        , out IBoundedValue<double> businessShearValue, IBoundedValue<double> shearValue)
    {
        const double DefaultValue = 0;

        // Without a supplied value, the default becomes both the displayed source and the stored
        // source, so turning shear on later swaps back to the same object.
        if (ReferenceEquals(null, shearValue))
        {
            shearValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
                .SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                .SetUnitType(UnitType.Velocity).SetValue(DefaultValue).BuildResult();
            businessShearValue = shearValue;
        }
        else
        {
            // A supplied value is always kept as the stored source, even when it is hidden below.
            businessShearValue = shearValue;
            // When the material has no shear wave, the property shows a read-only zero value
            // instead. The stored source returns on the next UpdateShearWaveBoundedValue(true).
            if (!_hasShearVelocity.Value)
            {
                shearValue = CreateEmptyShearWaveVelocityBoundedValue();
            }
        }

        using (BuilderUtils.CreateNumericPropertyBuilder<double>(out var builder, _notificationLock))
        {
            shearVelocityProperty = builder.SetSourceValue(shearValue).AddUnitParameters(UnitType.Velocity, new double[] { 0.1, 1.0, 10.0, 100.0 }, 1.0, 1)
                .AddUnitParameters(UnitType.SlownessRatio, new double[] { 0.0001, 0.001, 0.01, 0.1 }, 0.01, 4).SetUnit(Units.Instance.VelocityUnitType.ChoiceValue).BuildResult("ShearVelocity");
            shearVelocityProperty.UpdateDebugInformation(GetType().FullName, "InitializeShearVelocity");
        }
    }

    /// <summary>
    /// 初始化有横波声速
    /// </summary>
    private void InitializeHasShearVelocity(out ValueProperty<bool> hasShearVelocityProperty, IObservableValue<bool> hasShearVelocityValue)
    {
        // The default flag is false. Unless the business material's flag is supplied or set later,
        // the shear velocity starts hidden.
        if (ReferenceEquals(null, hasShearVelocityValue))
        {
            hasShearVelocityValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>()
                .SetUnitType(UnitType.None).SetValue(false).BuildResult();
        }

        using (BuilderUtils.CreateValuePropertyBuilder<bool>(out var builder, _notificationLock))
        {
            hasShearVelocityProperty = builder.SetSourceValue(hasShearVelocityValue).BuildResult();
        }
    }

    /// <summary>
    /// 初始化密度
    /// </summary>
    private void InitializeDensity(out NumericProperty<double> densityProperty, IBoundedValue<double> densityValue)
    {
        const double DefaultValue = 0;

        if (ReferenceEquals(null, densityValue))
        {
            densityValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                .SetUnitType(UnitType.Density).SetValue(DefaultValue).BuildResult();
        }

        using (BuilderUtils.CreateNumericPropertyBuilder<double>(out var builder, _notificationLock))
        {
            // Density gets its own unit parameters and starts in the Density unit type. Unlike the
            // velocities, it does not follow a user unit choice.
            densityProperty = builder.SetSourceValue(densityValue).AddUnitParameters(UnitType.Density, new double[] { 0.01, 0.1, 1.0 }, 0.1, 2)
                .SetUnit(UnitType.Density).BuildResult();
        }
    }

    /// <summary>
    /// 初始化纵波衰减系数
    /// </summary>
    private void InitializeLongitudinalWaveAttenuationCoefficient(out NumericProperty<double> longitudinalWaveAttenuationCoefficientProperty, IBoundedValue<double> longitudinalWaveAttenuationCoefficientValue)
    {
        const double DefaultValue = 0;

        if (ReferenceEquals(null, longitudinalWaveAttenuationCoefficientValue))
        {
            longitudinalWaveAttenuationCoefficientValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                .SetUnitType(UnitType.AttenuationCoefficient).SetValue(DefaultValue).BuildResult();
        }

        using (BuilderUtils.CreateNumericPropertyBuilder<double>(out var builder, _notificationLock))
        {
            // Both attenuation coefficients use the same unit parameters and start in the
            // AttenuationCoefficient unit type.
            longitudinalWaveAttenuationCoefficientProperty = builder.SetSourceValue(longitudinalWaveAttenuationCoefficientValue)
                .AddUnitParameters(UnitType.AttenuationCoefficient, new double[] { 0.0001, 0.001, 0.01, 0.1 }, 0.01, 4)
                .SetUnit(UnitType.AttenuationCoefficient).BuildResult();
        }
    }

    /// <summary>
    /// 初始化横波衰减系数
    /// </summary>
    private void InitializeShearWaveAttenuationCoefficient(out NumericProperty<double> shearWaveAttenuationCoefficientProperty, IBoundedValue<double> shearWaveAttenuationCoefficientValue)
    {
        const double DefaultValue = 0;

        if (ReferenceEquals(null, shearWaveAttenuationCoefficientValue))
        {
            shearWaveAttenuationCoefficientValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                .SetUnitType(UnitType.AttenuationCoefficient).SetValue(DefaultValue).BuildResult();
        }

        using (BuilderUtils.CreateNumericPropertyBuilder<double>(out var builder, _notificationLock))
        {
            shearWaveAttenuationCoefficientProperty = builder.SetSourceValue(shearWaveAttenuationCoefficientValue)
                .AddUnitParameters(UnitType.AttenuationCoefficient, new double[] { 0.0001, 0.001, 0.01, 0.1 }, 0.01, 4)
                .SetUnit(UnitType.AttenuationCoefficient).BuildResult();
        }
    }

    /// <summary>
    /// This typed overload lets Equals(object) delegate to the interface comparison after its type
    /// check.
    /// </summary>
    private bool Equals(Material other)
    {
        return Equals((IMaterial)other);
    }

    public bool Equals(IMaterial other)
    {
        // Key, name and flag must match exactly, while the numbers use approximate comparison.
        // Each side's Value is compared as read, with no unit conversion.
        var areReferencedEqually = Key.Value == other.Key.Value && Name.Value == other.Name.Value
         && Comparison.AreApproximatelyEqual(LongitudinalWaveVelocityInternal.Value, other.LongitudinalWaveVelocity.Value)
         && HasShearVelocity.Value == other.HasShearVelocity.Value
         && Comparison.AreApproximatelyEqual(DensityInternal.Value, other.Density.Value)
         && Comparison.AreApproximatelyEqual(LongitudinalWaveAttenuationCoefficientInternal.Value, other.LongitudinalWaveAttenuationCoefficient.Value)
         && Comparison.AreApproximatelyEqual(ShearWaveAttenuationCoefficientInternal.Value, other.ShearWaveAttenuationCoefficient.Value);

        // Shear velocity is compared only when this material has shear. Because the flags already
        // had to match, two materials without shear are equal whatever shear values they hold.
        if (HasShearVelocity.Value)
        {
            areReferencedEqually = areReferencedEqually && Comparison.AreApproximatelyEqual(ShearWaveVelocity.Value, other.ShearWaveVelocity.Value);
        }

        return areReferencedEqually;
    }

    /// <summary>
    /// The checks run in order: null, then same instance, then exact runtime type, so a different
    /// IMaterial implementation never compares equal here.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }
        if (ReferenceEquals(this, obj))
        {
            return true;
        }
        return obj.GetType() == GetType() && Equals((Material)obj);
    }

    /// <summary>
    /// The hash comes from the Key property object itself. Key is assigned in every constructor, so
    /// the 0 branch only applies if that ever changes.
    /// </summary>
    public override int GetHashCode()
    {
        if (ReferenceEquals(null, Key))
        {
            return 0;
        }

        return Key.GetHashCode();
    }
    #endregion

    #region Utility
    /// <summary>
    /// Every property handler calls this. The flag lets SetMaterial mute these calls while it
    /// writes many properties.
    /// </summary>
    private void RaiseMaterialChanged()
    {
        if (_raiseMaterialChangedEvent)
        {
            MaterialChanged?.Invoke();
        }
    }

    /// <summary>
    /// All numeric arguments must already be in the target property's current unit, which is why
    /// the public overloads convert first.
    /// </summary>
    private void SetMaterial(string key, string name, bool hasShear, double longitudinalInCurrentUnit
        , double shearInCurrentUnit, double densityInCurrentUnit, double longitudinalWaveAttenuationCoefficientInCurrentUnit, double shearWaveAttenuationCoefficientInCurrentUnit, bool raiseMaterialChangedEvent)
    {
        // The wrapper is passed one action that clears the flag and one that sets it back to true.
        // While it is cleared, each property change inside the block reaches RaiseMaterialChanged
        // but does nothing. The restore sets true, not the earlier value.
        using (new ScopeWrapper(() => _raiseMaterialChangedEvent = false,
                   () => _raiseMaterialChangedEvent = true))
        {
            // The shear source is swapped before any write, so a shear value goes to the stored
            // source rather than the read-only zero value. Setting the flag two lines later
            // triggers the same swap again with the same result.
            UpdateShearWaveBoundedValue(hasShear);
            _key.Value = key;
            _name.Value = name;
            _hasShearVelocity.Value = hasShear;
            _longitudinalWaveVelocity.Value = longitudinalInCurrentUnit;
            // Without shear, the incoming shear velocity is dropped. For example, copying a
            // material whose flag is false leaves the stored shear source unchanged and shows 0.
            if (_hasShearVelocity.Value)
            {
                _shearWaveVelocity.Value = shearInCurrentUnit;
            }
            _density.Value = densityInCurrentUnit;
            _longitudinalWaveAttenuationCoefficient.Value = longitudinalWaveAttenuationCoefficientInCurrentUnit;
            _shearWaveAttenuationCoefficient.Value = shearWaveAttenuationCoefficientInCurrentUnit;
        }

        // Raising after the muted block produces one notification for the whole update instead of
        // one per property. Passing false gives no notification.
        if (raiseMaterialChangedEvent)
        {
            RaiseMaterialChanged();
        }
    }

    /// <summary>
    /// The zero-to-zero boundary and read-only setting pin this value at 0. A new instance is built
    /// on every call.
    /// </summary>
    private static BoundedValue<double> CreateEmptyShearWaveVelocityBoundedValue()
    {
        return ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetFullBoundary(0, 0).SetValue(0)
            .SetReadOnly(true).SetUnitType(UnitType.Velocity)
            .BuildResult();
    }

    /// <summary>
    /// 设置材料
    /// </summary>
    public void SetMaterial(IMaterial material, bool raiseMaterialChangedEvent)
    {
        // Each value is converted from the source material's unit into this material's current
        // unit. The shear velocity is converted even when it will not be written.
        var longitudinalVelocity = material.LongitudinalWaveVelocity.Value.Convert(material.LongitudinalWaveVelocity.Unit, _longitudinalWaveVelocity.Unit);
        var shearVelocity = material.ShearWaveVelocity.Value.Convert(material.ShearWaveVelocity.Unit, _shearWaveVelocity.Unit);
        var density = material.Density.Value.Convert(material.Density.Unit, _density.Unit);
        var longitudinalWaveAttenuationCoefficient = material.LongitudinalWaveAttenuationCoefficient.Value.Convert(material.LongitudinalWaveAttenuationCoefficient.Unit, _longitudinalWaveAttenuationCoefficient.Unit);
        var shearWaveAttenuationCoefficient = material.ShearWaveAttenuationCoefficient.Value.Convert(material.ShearWaveAttenuationCoefficient.Unit, _shearWaveAttenuationCoefficient.Unit);
        SetMaterial(material.Key.Value, material.Name.Value, material.HasShearVelocity.Value, longitudinalVelocity
            , shearVelocity, density, longitudinalWaveAttenuationCoefficient, shearWaveAttenuationCoefficient,
            raiseMaterialChangedEvent);
    }

    /// <summary>
    /// 设置材料
    /// </summary>
    public void SetMaterial(Minoza.BusinessCore.Specimen.Material material
        , bool raiseMaterialChangedEvent, string name)
    {
        // The business Material holds plain numbers, which are treated here as being in the base
        // unit type for each quantity before conversion. The name is taken from the caller, not
        // from the business object.
        var longitudinalVelocity = material.LongitudinalWaveVelocity.Convert(UnitType.Velocity, _longitudinalWaveVelocity.Unit);
        var shearVelocity = material.ShearWaveVelocity.Convert(UnitType.Velocity, _shearWaveVelocity.Unit);
        var density = material.Density.Convert(UnitType.Density, _density.Unit);

        var longitudinalWaveAttenuationCoefficient = material.LongitudinalWaveAttenuationCoefficient.Convert(UnitType.AttenuationCoefficient, _longitudinalWaveAttenuationCoefficient.Unit);
        var shearWaveAttenuationCoefficient = material.ShearWaveAttenuationCoefficient.Convert(UnitType.AttenuationCoefficient, _shearWaveAttenuationCoefficient.Unit);

        SetMaterial(material.Key, name, material.HasShearVelocity, longitudinalVelocity
            , shearVelocity, density, longitudinalWaveAttenuationCoefficient, shearWaveAttenuationCoefficient, raiseMaterialChangedEvent);
    }

    /// <summary>
    /// 设置材料
    /// </summary>
    public void SetMaterial(Minoza.BusinessCore.Specimen.IMaterialClass material
        , bool raiseMaterialChangedEvent, string name)
    {
        // The same conversion as the IMaterial overload, reading values and units from the
        // business object's properties. The name again comes from the caller.
        var longitudinalVelocity = material.LongitudinalVelocity.Value.Convert(material.LongitudinalVelocity.Unit, _longitudinalWaveVelocity.Unit);
        var shearVelocity = material.ShearWaveVelocity.Value.Convert(material.ShearWaveVelocity.Unit, _shearWaveVelocity.Unit);
        var density = material.Density.Value.Convert(material.Density.Unit, _density.Unit);

        var longitudinalWaveAttenuationCoefficient = material.LongitudinalWaveAttenuationCoefficient.Value.Convert(material.LongitudinalWaveAttenuationCoefficient.Unit, _longitudinalWaveAttenuationCoefficient.Unit);
        var shearWaveAttenuationCoefficient = material.ShearWaveAttenuationCoefficient.Value.Convert(material.ShearWaveAttenuationCoefficient.Unit, _shearWaveAttenuationCoefficient.Unit);

        SetMaterial(material.Key.Value, name, material.HasShearVelocity.Value, longitudinalVelocity
            , shearVelocity, density, longitudinalWaveAttenuationCoefficient, shearWaveAttenuationCoefficient, raiseMaterialChangedEvent);
    }

    /// <summary>
    /// Called both from SetMaterial and from the has-shear handler, so the displayed shear source
    /// always matches the flag.
    /// </summary>
    private void UpdateShearWaveBoundedValue(bool hasShear)
    {
        // The handler is detached from the outgoing source first; otherwise the replaced value
        // could still raise MaterialChanged.
        _shearWaveVelocity.BoundedValue.PropertyChanged -= OnParameterPropertyChanged;
        if (hasShear)
        {
            // Restores the shear source kept at construction.
            _shearWaveVelocity.BoundedValue = _businessShearVelocity;
        }
        else
        {
            _shearWaveVelocity.BoundedValue = CreateEmptyShearWaveVelocityBoundedValue();
        }
        // Re-attaching to the new source keeps value changes on it flowing to MaterialChanged.
        _shearWaveVelocity.BoundedValue.PropertyChanged += OnParameterPropertyChanged;
    }
    #endregion

    #region Dispose
    /// <summary>
    /// Disposes the properties and the shared notification lock. The null-conditional calls allow
    /// Dispose to run even if a field was never assigned.
    /// </summary>
    public void Dispose()
    {
        _key?.Dispose();
        _name?.Dispose();
        _longitudinalWaveVelocity?.Dispose();
        _shearWaveVelocity?.Dispose();
        _hasShearVelocity?.Dispose();
        _notificationLock?.Dispose();
        _density?.Dispose();
        _longitudinalWaveAttenuationCoefficient?.Dispose();
        _shearWaveAttenuationCoefficient?.Dispose();
    }
    #endregion

    #region Trigger
    /// <summary>
    /// 更新本身属性
    /// </summary>
    private void OnParameterPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
    {
        // Only changes to the Value property count. Other property notifications from the sources
        // are ignored.
        if (eventArgs.PropertyName != "Value")
        {
            return;
        }

        RaiseMaterialChanged();
    }

    private void OnHasShearWaveVelocityPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
    {
        if (eventArgs.PropertyName != "Value")
        {
            return;
        }

        // Re-evaluates the shear source from the flag's current value. This handler does not raise
        // MaterialChanged itself.
        UpdateShearWaveBoundedValue(_hasShearVelocity.Value);
    }
    #endregion

    #region Data
    /// <summary>
    /// 值属性
    /// </summary>
    private readonly ValueProperty<string> _key;
    private readonly ValueProperty<string> _name;
    private readonly NumericProperty<double> _longitudinalWaveVelocity;
    private readonly NumericProperty<double> _shearWaveVelocity;
    private readonly ValueProperty<bool> _hasShearVelocity;
    private readonly NumericProperty<double> _density;
    private readonly NumericProperty<double> _longitudinalWaveAttenuationCoefficient;
    private readonly NumericProperty<double> _shearWaveAttenuationCoefficient;

    /// <summary>
    /// The shear velocity source set aside while the flag is false, and put back by
    /// UpdateShearWaveBoundedValue(true).
    /// </summary>
    private readonly IBoundedValue<double> _businessShearVelocity;

    /// <summary>
    /// The single lock passed to every property builder in this class.
    /// </summary>
    private readonly NotificationLock _notificationLock;
    #endregion

    /// <summary>
    /// Starts true, so changes outside SetMaterial raise MaterialChanged immediately.
    /// </summary>
    private bool _raiseMaterialChangedEvent = true;

}
