namespace Minoza.Model.Specimen
{
  using System;
  using BaseUtil.Net.Disposable;
  using Minoza.Model.Diagnostic;
  using BaseUtil.Net.Lock;
  using BaseUtil.Net.Unit;
  using BaseUtil.Net.Utilities;
  using BaseUtil.Net.Value.Presentation;
  using Minoza.BusinessCore.Specimen;
  using Minoza.Model.Tool;
  using Minoza.Model.Tool.Converter;

  /// <summary>
  /// This class handles all the interaction with the inspection bar.
  /// </summary>
  public sealed class Bar : IBar, IDisposable
  {
    /// <summary>
    /// The radius of the bar.
    /// </summary>
    private readonly NumericProperty<double> _radius;

    /// <summary>
    /// The diameter of the bar.
    /// </summary>
    private readonly NumericProperty<double> _diameter;

    /// <summary>
    /// The length of the bar.
    /// </summary>
    private readonly NumericProperty<double> _length;

    /// <summary>
    /// The business specimen.
    /// </summary>
    private BusinessCore.Specimen.ISpecimen _businessSpecimen;

    /// <summary>
    /// The scanOrientation of the inspection bar.
    /// </summary>
    private readonly ConvertibleChoiceProperty<Minoza.BusinessCore.Specimen.ScanOrientation, ScanOrientation> _scanOrientation;

    /// <summary>
    /// Occurs when configuration was changed.
    /// </summary>
    /// <remarks>
    /// For now this one - to trigger validation code.
    /// </remarks>
    internal event Action ConfigurationChanged;

    /// <summary>
    /// Gets the radius of the bar.
    /// </summary>
    public INumericProperty<double> Radius
    {
      get { return _radius; }
    }

    /// <summary>
    /// Gets the length of the bar.
    /// </summary>
    public INumericProperty<double> Length
    {
      get { return _length; }
    }

    /// <summary>
    /// Gets the scanOrientation of the inspection bar.
    /// </summary>
    public IChoiceProperty<ScanOrientation> ScanOrientation
    {
      get { return _scanOrientation; }
    }

    /// <summary>
    /// Gets the diameter of the bar.
    /// </summary>
    public INumericProperty<double> Diameter
    {
      get { return _diameter; }
    }

    /// <summary>
    /// Gets the business specimen.
    /// </summary>
    internal BusinessCore.Specimen.ISpecimen BusinessSpecimen
    {
      get { return _businessSpecimen; }
    }

    /// <summary>
    /// The disposables.
    /// </summary>
    private readonly DisposableComposite _disposables = new DisposableComposite();

    /// <summary>
    /// Initializes a new instance of the <see cref="Bar" /> class.
    /// </summary>
    /// <param name="businessSpecimen">The specimen.</param>
    /// <param name="notificationLock">The notification lock.</param>
    /// <exception cref="System.ArgumentNullException">Throws if the business specimen or the notification lock is null.</exception>
    /// <exception cref="System.ArgumentException">Throws if the part type in the business specimen is other than Bar.
    ///   Or if the business bar is null.</exception>
    public Bar(BusinessCore.Specimen.ISpecimen businessSpecimen, INotificationLock notificationLock)
    {
      if (businessSpecimen == null)
      {
        throw new ArgumentNullException("businessSpecimen");
      }

      if (notificationLock == null)
      {
        throw new ArgumentNullException("notificationLock");
      }

      // PartType is checked before Bar is looked at, so a non-bar specimen is rejected with the
      // type message even when Bar is null.
      if (businessSpecimen.PartType.Value != BusinessCore.Specimen.PartType.Bar)
      {
        throw new ArgumentException("Invalid specimen type.");
      }

      if (businessSpecimen.Bar == null)
      {
        throw new ArgumentException("Invalid business bar.");
      }

      // Must be assigned before the Initialize calls below, because each of them reads
      // _businessSpecimen.Bar.
      _businessSpecimen = businessSpecimen;

      // The metric increments are shared by radius, diameter and length.
      var metricRadiusIncrements = new[] { 0.01, 0.1, 1.0, 10.0 };
      var imperialRadiusIncrements = new[] { 0.001, 0.05, 0.5, 1.0 };
      var imperialDiameterIncrements = new[] { 0.001, 0.01, 0.05, 0.125 };

      InitializeRadius(out _radius, metricRadiusIncrements, imperialDiameterIncrements);
      InitializeDiameter(out _diameter, metricRadiusIncrements, imperialDiameterIncrements);
      InitializeLength(out _length, metricRadiusIncrements, imperialRadiusIncrements);
      InitializeScanOrientation(out _scanOrientation);

      // Subscribes to the specimen's bar shape only after every property exists, so a shape change
      // can never find a half-built instance.
      RegisterToEvents();
    }

    /// <summary>
    /// Dispose the disposable properties.
    /// </summary>
    public void Dispose()
    {
      // Unsubscribing first removes the business shape's reference to this instance, so shape
      // changes no longer raise ConfigurationChanged after disposal.
      UnregisterFromEvents();
      _disposables.Clear();
    }

    /// <summary>
    /// Initializes the length.
    /// </summary>
    /// <param name="length">The length.</param>
    /// <param name="metricIncrements">The metric increments.</param>
    /// <param name="imperialIncrements">The imperial increments.</param>
    private void InitializeLength(out NumericProperty<double> length, double[] metricIncrements, double[] imperialIncrements)
    {
      length = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeLength")
        .SetSourceValue(_businessSpecimen.Bar.Length)
        .AddUnitParameters(UnitType.Metric, metricIncrements, 1d, 2)
        .AddUnitParameters(UnitType.Imperial, imperialIncrements, 0.5, 3)
        .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
        .BuildResult("Length");
      // Added to _disposables so Dispose releases it together with the other properties.
      length.UpdateDebugInformation(GetType().FullName, "InitializeLength");
      _disposables.Add(length);
    }

    /// <summary>
    /// Initializes the radius.
    /// </summary>
    /// <param name="radius">The radius.</param>
    /// <param name="metricIncrements">The metric increments.</param>
    /// <param name="imperialIncrements">The imperial increments.</param>
    private void InitializeRadius(out NumericProperty<double> radius, double[] metricIncrements, double[] imperialIncrements)
    {
      radius = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeRadius")
        .SetSourceValue(_businessSpecimen.Bar.Radius)
        .AddUnitParameters(UnitType.Metric, metricIncrements, 1d, 2)
        .AddUnitParameters(UnitType.Imperial, imperialIncrements, 0.05, 3)
        .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
        .BuildResult("Radius");
      radius.UpdateDebugInformation(GetType().FullName, "InitializeRadius");
      _disposables.Add(radius);
    }

    /// <summary>
    /// Initializes the diameter.
    /// </summary>
    /// <param name="diameter">The diameter.</param>
    /// <param name="metricIncrements">The metric increments.</param>
    /// <param name="imperialIncrements">The imperial increments.</param>
    private void InitializeDiameter(out NumericProperty<double> diameter, double[] metricIncrements, double[] imperialIncrements)
    {
      // Diameter has no business value of its own. This converter maps the stored radius to a
      // diameter by doubling and maps an entered diameter back by halving. For example, radius
      // 12.5 shows as 25, and entering 30 stores 15.
      var diameterUnitConverter = new CustomUnitConverter<double>(
        Tool.Units.Instance.DistanceUnitType.ChoiceValue.Value,
        _businessSpecimen.Bar.Radius.Unit,
        value => value * 2,
        value => value / 2);

      // The source is the radius, so the Radius and Diameter properties edit the same business
      // value.
      diameter = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeDiameter")
        .SetSourceValue(_businessSpecimen.Bar.Radius)
        .AddUnitParameters(UnitType.Metric, metricIncrements, 1d, 2)
        .AddUnitParameters(UnitType.Imperial, imperialIncrements, 0.05, 3)
        .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
        .SetUnitConverter(diameterUnitConverter)
        .BuildResult("Diameter");
      diameter.UpdateDebugInformation(GetType().FullName, "InitializeDiameter");
      _disposables.Add(diameter);
    }

    /// <summary>
    /// Initializes the scanOrientation.
    /// </summary>
    /// <param name="scanOrientation">The scanOrientation.</param>
    private void InitializeScanOrientation(out ConvertibleChoiceProperty<Minoza.BusinessCore.Specimen.ScanOrientation, ScanOrientation> scanOrientation)
    {
      scanOrientation = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<Minoza.BusinessCore.Specimen.ScanOrientation, ScanOrientation>(DiagnosticSingleton.HandlePropertyLogging, "InitializeScanOrientation")
        .SetSourceValue(_businessSpecimen.Bar.ScanOrientation)
        .SetConverter(ModelEnumsConverter.ScanOrientationConverter)
        .BuildResult("ScanOrientation");
      scanOrientation.UpdateDebugInformation(GetType().FullName, "InitializeScanOrientation");
      _disposables.Add(scanOrientation);
    }

    /// <summary>
    /// Set up availability.
    /// </summary>
    /// <param name="isAvailable">If set to true, it means the property is available for edit.</param>
    internal void SetAvailability(bool isAvailable)
    {
      // All four properties are switched together, so the bar is either fully editable or fully
      // read-only.
      _radius.IsReadOnly = !isAvailable;
      _diameter.IsReadOnly = !isAvailable;
      _length.IsReadOnly = !isAvailable;
      _scanOrientation.IsReadOnly = !isAvailable;
    }

    /// <summary>
    /// Registers to events.
    /// </summary>
    private void RegisterToEvents()
    {
      // Only shape changes raise ConfigurationChanged here; radius, length and orientation edits
      // do not pass through this handler.
      _businessSpecimen.Bar.Shape.ValueChanged += OnShapeChanged;
    }

    /// <summary>
    /// Unregisters from events.
    /// </summary>
    private void UnregisterFromEvents()
    {
      _businessSpecimen.Bar.Shape.ValueChanged -= OnShapeChanged;
    }

    /// <summary>
    /// Updates the business reference for this processing unit.
    /// </summary>
    /// <param name="businessSpecimen">The new business specimen to update.</param>
    internal void UpdateBusinessReference(BusinessCore.Specimen.ISpecimen businessSpecimen)
    {
      // Must run while _businessSpecimen still points at the old specimen, since
      // UnregisterFromEvents reads that field. Otherwise the handler would stay attached to the
      // old shape.
      UnregisterFromEvents();

      // Unlike the constructor, no null or part-type checks are made, so the caller must pass a
      // specimen whose Bar is set.
      _businessSpecimen = businessSpecimen;

      _radius.BoundedValue = businessSpecimen.Bar.Radius;
      // Fed the radius on purpose; the diameter converter doubles it for display.
      _diameter.BoundedValue = businessSpecimen.Bar.Radius;
      _length.BoundedValue = businessSpecimen.Bar.Length;
      _scanOrientation.ChoiceValue = businessSpecimen.Bar.ScanOrientation;
      // Attaches to the new specimen's shape so ConfigurationChanged keeps following the current
      // specimen.
      RegisterToEvents();
    }

    /// <summary>
    /// Called when [shape changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void OnShapeChanged(object sender, EventArgs e)
    {
      // The event is null when nothing has subscribed.
      if (ConfigurationChanged != null)
      {
        ConfigurationChanged();
      }
    }
  }
}
