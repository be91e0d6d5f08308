using Minoza.Model.Diagnostic;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Sizing.Converters
{
  /// <summary>
  /// Converts the <see cref="Amplitude.Percentage"/> (having a reference value of 1) to <see cref="Amplitude.Value"/>
  /// (having a reference value as defined in the domain model) and vice versa
  /// </summary>
  internal sealed class AmplitudeRatioToAmplitudeConverter : IUnitConverter<double>
  {
    /// <summary>
    /// Read at every conversion, so conversions always use the current reference amplitude.
    /// </summary>
    private readonly IReadOnlyValueProperty<double> _modelReferenceAmplitude;

    /// <summary>
    /// Subscriptions are discarded, so this converter never raises Changed.
    /// </summary>
    public event System.EventHandler Changed
    {
      add { }
      remove { }
    }

    /// <inheritdoc/>
    public UnitType SourceUnit { get; set; } = UnitType.Percent;

    /// <inheritdoc/>
    public UnitType TargetUnit { get; set; } = UnitType.None;

    public AmplitudeRatioToAmplitudeConverter(IReadOnlyValueProperty<double> modelReferenceAmplitude)
    {
      _modelReferenceAmplitude = modelReferenceAmplitude;
    }

    /// <inheritdoc/>
    public IUnitConverter<double> Clone()
    {
      // The clone shares the same reference property, so both copies follow the same model value.
      return new AmplitudeRatioToAmplitudeConverter(_modelReferenceAmplitude);
    }

    /// <summary>
    /// Convert ratio to amplitude (quorm)
    /// </summary>
    public double Convert(double amplitudeRatio)
    {
      // For example, a ratio of 0.5 with a reference of 80 gives 40.
      return amplitudeRatio * _modelReferenceAmplitude.Value;
    }

    /// <summary>
    /// Convert amplitude (quorm) to ratio
    /// </summary>
    public double ConvertBack(double amplitude)
    {
      // With a reference of 0, double arithmetic gives infinity, or NaN for 0 / 0.
      return amplitude / _modelReferenceAmplitude.Value;
    }

    /// <inheritdoc/>
    public bool IsConvertible(UnitType unit1, UnitType unit2)
    {
      // Direction is not checked, so Percent to None, None to Percent and same-unit pairs are all
      // accepted.
      return IsUnitSupported(unit1) && IsUnitSupported(unit2);
    }

    /// <summary>
    /// Check the unit. UnitType can contains many units but <see cref="AmplitudeRatioToAmplitudeConverter"/> support only specific units
    /// </summary>
    /// <param name="unit">This is <see cref="UnitType"/></param>
    /// <returns>If supported, return true else return false</returns>
    private static bool IsUnitSupported(UnitType unit)
    {
      return (unit == UnitType.Percent) || (unit == UnitType.None);
    }
  }
}
