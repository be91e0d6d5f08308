/*
 * DGS editor for live use that passes true to the base editor. It recomputes and accepts the curve
 * whenever the specimen attenuation or the registration level changes. Curve calculation goes to
 * the calibration service's ModifyDistanceGainSizing call, with GainUpdate passed along.
 */
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Calibration.Dgs;
using Minoza.Model.UltrasoundTechnology.Sizing;
using System.Linq;

namespace Minoza.Model.UltrasoundTechnology.Calibration.DGS
{
  internal class LiveDgsEditor : DgsEditor
  {
    #region Public properties

    /// <summary>
    /// Read on every curve calculation and forwarded to the calibration service.
    /// </summary>
    public bool GainUpdate { get; set; }

    #endregion Public properties

    #region Construction

    public LiveDgsEditor(ICalibrationService businessCalibration,
                         IPhasedArrayConventionalContextGroup businessGroup,
                         State currentState,
                         ICompliance curveCompliance = null)
      : base(businessCalibration,
             businessGroup,
             curveCompliance,
             true,
             currentState)
    {
    }

    #endregion Construction

    #region Protected methods

    protected override IDistanceGainSizingOutput CalculateDistanceGainSizingCurve(DistanceGainSizingInput input)
    {
      return BusinessCalibration.ModifyDistanceGainSizing(input, GainUpdate);
    }

    protected override void SetSpecimenAttenuationCallback(double value, double previousValue)
    {
      // The base callback runs first, then the curve is recomputed and accepted.
      base.SetSpecimenAttenuationCallback(value, previousValue);
      RecalculateDgs();
    }

    protected override void SetRegistrationLevelCallback(double value, double previousValue)
    {
      base.SetRegistrationLevelCallback(value, previousValue);
      RecalculateDgs();
    }

    #endregion Protected methods

    private void RecalculateDgs()
    {
      // Uses the first context's DGS info; First throws if the group has no contexts.
      IDGSContextInfo dgsInfo = BusinessGroup.Contexts.First().DgsInfo;
      CalculateDgs(dgsInfo.EchoPosition, dgsInfo.EchoAmplitude);
      // Every recalculation is accepted immediately, with no separate confirmation step.
      AcceptCalibration();
    }
  }
}
