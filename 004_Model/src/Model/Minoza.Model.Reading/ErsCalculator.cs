/*
 * Turns a dB overshoot measured at a given sound path into a length in inches by looking it up in
 * a two-axis grid. CalculateFbh converts the inputs to inches and calls FindRegLevel. FindRegLevel
 * divides the reflector distance by the near field and places the result in an ArrX column with
 * FindXIndex. FindYIndex subtracts the curve built by DgsCalculateI, AVG_Calculate and
 * AvgInterpolation for the registration level, then picks a row band. Interpolate blends four grid
 * entries into a fraction of the probe's effective diameter. When the point lies off the grid,
 * CalculateFbh scales the registration level by 40 dB per decade instead, and it clamps results
 * above the diameter and flags them as saturated.
 */
using BaseUtil.Net.Unit;
using System;

namespace Minoza.Model.Reading.Accessor
{
  internal static class ErsCalculator
  {
    /// <summary>
    /// Column axis of 35 ascending ratios. Each step multiplies by about 1.0595, so every twelve
    /// steps double the value (0.7 at index 0, 1.4 at index 12, 2.8 at index 24).
    /// </summary>
    private static readonly float[] ArrX = new float[]
      {
        0.7f, 0.7416242f, 0.78572345f, 0.83244497f, 0.8819447f,
        0.9343879f, 0.98994946f, 1.048815f, 1.1111808f, 1.177255f,
        1.2472582f, 1.321424f, 1.4f, 1.4832484f, 1.5714469f,
        1.6648899f, 1.7638894f, 1.8687758f, 1.9798989f, 2.09763f,
        2.2223616f, 2.35451f, 2.4945164f, 2.642848f, 2.8f,
        2.9664967f, 3.1428938f, 3.3297799f, 3.5277789f, 3.7375517f,
        3.9597979f, 4.19526f, 4.444723f, 4.70902f, 4.9890327f,
      };

    /// <summary>
    /// Row axis of 14 ascending fractions of the effective diameter; Interpolate returns a value
    /// between two adjacent entries.
    /// </summary>
    private static readonly float[] ArrY = new float[]
      {
        0.05f, 0.06f, 0.08f, 0.1f, 0.12f,
        0.15f, 0.2f, 0.24f, 0.3f, 0.4f,
        0.48f, 0.6f, 0.8f, 1f,
      };

    /// <summary>
    /// Fourteen rows of seven coefficients. AvgInterpolation reads them by column: 0 key
    /// (descending, matched against the registration fraction), 1 MFDELTA, 2 GGAMMA, 3 MFGAMMA, 4
    /// SL3GAMMA, 5 SL5DELTA, 6 SL5GAMMA. The last two rows share key 0.05, which leaves a row i+1
    /// when AVG_Calculate's walk stops at row 12.
    /// </summary>
    private static readonly double[,] ArrAvgTable = new double[,]{
        {0.8,7.35,0.4,5.7,6,13.5,2.82},
        {0.6,8,0.7,6,5.1,13.6,3.61},
        {0.48,8.35,1.4,5,4,13,4.07},
        {0.4,7.9,1.6,3,2.8,12.7,4.52},
        {0.3,7.9,1.85,1.9,1.9,13,5.4},
        {0.24,7.75,2.43,1.8,1.7,13.2,6.67},
        {0.2,7.6,3.1,1.8,1.7,13,7.29},
        {0.15,7.5,3.65,1.8,1.7,13,7.95},
        {0.12,7.4,4.55,1.8,1.7,12.7,8.64},
        {0.1,7.35,5.3,1.8,1.7,12.2,8.94},
        {0.08,7.35,5.75,1.8,1.7,12.5,9.69},
        {0.06,7.35,6.4,1.6,1.5,12.5,10.52},
        {0.05,7.3,7.22,1.4,1.3,12.1,11.18},
        {0.05,7.25,7.75,1.4,1.3,11.8,11.45},
        };

    /// <summary>
    /// A 14 by 35 grid stored row by row: the entry for row y (ArrY[y]) and column x (ArrX[x]) sits
    /// at y * NoOfXPoints + x. FindYIndex scans a column from the top row down and treats its
    /// values as growing with y.
    /// </summary>
    private static readonly double[] ArrUniversalDgSptr1D = new double[]{
       -40.424755000,-39.835896000,-39.324459000,-38.906357000,-38.597946000,-38.413776000,-38.363766000,-38.450779000,-38.669876000,-39.009605000,-39.454659000,-39.988613000,-40.595943000,-41.263058000,-41.978622000,-42.733429000,-43.520134000,-44.332901000,-45.167107000,-46.019070000,-46.885857000,-47.765102000,-48.654903000,-49.553707000,-50.460232000,-51.373428000,-52.292416000,-53.216469000,-54.144962000,-55.077377000,-56.013268000,-56.991554000,-57.995064000,-58.998577000,-60.002090000,
       -37.949184000,-37.339428000,-36.802803000,-36.354809000,-36.011848000,-35.789207000,-35.698311000,-35.744087000,-35.923641000,-36.227032000,-36.639675000,-37.145172000,-37.727554000,-38.372601000,-39.068291000,-39.804802000,-40.574249000,-41.370338000,-42.188049000,-43.023388000,-43.873119000,-44.734634000,-45.605793000,-46.484810000,-47.370205000,-48.260696000,-49.155193000,-50.052734000,-50.952457000,-51.853588000,-52.755398000,-53.657219000,-54.558395000,-56.019669000,-57.023182000,
       -33.796192000,-33.227688000,-32.727703000,-32.308186000,-31.981342000,-31.758385000,-31.647945000,-31.654551000,-31.777697000,-32.011967000,-32.348068000,-32.774429000,-33.278736000,-33.849121000,-34.474831000,-35.146538000,-35.856365000,-36.597755000,-37.365292000,-38.154530000,-38.961800000,-39.784073000,-40.618832000,-41.463966000,-42.317680000,-43.178455000,-44.044968000,-44.916054000,-45.790695000,-46.667957000,-47.546993000,-48.427017000,-49.307281000,-50.187065000,-51.065670000,
       -30.383467000,-29.867565000,-29.418465000,-29.045649000,-28.758389000,-28.564871000,-28.471199000,-28.480516000,-28.592505000,-28.803434000,-29.106758000,-29.494019000,-29.955849000,-30.482801000,-31.065937000,-31.697163000,-32.369381000,-33.076477000,-33.813259000,-34.575371000,-35.359142000,-36.161507000,-36.979897000,-37.812157000,-38.656479000,-39.511330000,-40.375412000,-41.247623000,-42.127022000,-43.012798000,-43.904255000,-44.800793000,-45.701889000,-46.607090000,-47.515991000,
       -28.131741000,-27.613516000,-27.161867000,-26.786257000,-26.495935000,-26.299063000,-26.201715000,-26.207003000,-26.314573000,-26.520664000,-26.818682000,-27.200129000,-27.655588000,-28.175556000,-28.751036000,-29.373875000,-30.036898000,-30.733917000,-31.459658000,-32.209663000,-32.980171000,-33.767994000,-34.570454000,-35.385250000,-36.210434000,-37.044308000,-37.885399000,-38.732414000,-39.584198000,-40.439709000,-41.297997000,-42.158180000,-43.019436000,-44.384197000,-45.387711000,
       -24.594578000,-24.062057000,-23.593803000,-23.199236000,-22.887762000,-22.667963000,-22.546606000,-22.527712000,-22.611927000,-22.796415000,-23.075312000,-23.440584000,-23.883020000,-24.393126000,-24.961777000,-25.580633000,-26.242315000,-26.940449000,-27.669600000,-28.425194000,-29.203382000,-30.000950000,-30.815197000,-31.643869000,-32.485065000,-33.337181000,-34.198860000,-35.068954000,-35.946476000,-36.830585000,-37.720558000,-38.615765000,-39.515667000,-40.419788000,-41.327717000,
       -20.453983000,-19.890194000,-19.385736000,-18.949785000,-18.591843000,-18.321053000,-18.145296000,-18.070198000,-18.098295000,-18.228628000,-18.456900000,-18.776138000,-19.177656000,-19.652012000,-20.189812000,-20.782257000,-21.421431000,-22.100409000,-22.813257000,-23.554947000,-24.321245000,-25.108606000,-25.914059000,-26.735119000,-27.569698000,-28.416039000,-29.272657000,-30.138292000,-31.011873000,-31.892487000,-32.779343000,-33.671768000,-34.569172000,-35.471046000,-36.376945000,
       -18.036798000,-17.441925000,-16.901455000,-16.424168000,-16.019430000,-15.696657000,-15.464514000,-15.329945000,-15.297219000,-15.367267000,-15.537516000,-15.802304000,-16.153706000,-16.582523000,-17.079195000,-17.634483000,-18.239891000,-18.887875000,-19.571882000,-20.286306000,-21.026394000,-21.788128000,-22.568113000,-23.363480000,-24.171782000,-24.990931000,-25.819120000,-26.654783000,-27.496538000,-28.343157000,-29.193525000,-30.046638000,-30.901550000,-31.757378000,-32.613274000,
       -15.264503000,-14.633184000,-14.049943000,-13.522867000,-13.060894000,-12.673469000,-12.369966000,-12.158837000,-12.046641000,-12.037111000,-12.130574000,-12.323893000,-12.610968000,-12.983618000,-13.432572000,-13.948344000,-14.521873000,-15.144897000,-15.810127000,-16.511280000,-17.243004000,-18.000792000,-18.780857000,-19.580038000,-20.395681000,-21.225561000,-22.067806000,-22.920841000,-23.783329000,-24.654133000,-25.532284000,-26.416954000,-27.307425000,-28.203077000,-29.103378000,
       -12.455220000,-11.863977000,-11.313780000,-10.810755000,-10.361616000, -9.973467800, -9.653487200, -9.408453000, -9.244171100, -9.164871200, -9.172699000, -9.267439800, -9.446546600, -9.705465300,-10.038170000,-10.437770000,-10.897073000,-11.409024000,-11.967003000,-12.565001000,-13.197676000,-13.860364000,-14.549034000,-15.260225000,-15.990978000,-16.738770000,-17.501444000,-18.277164000,-19.064358000,-19.861681000,-20.667969000,-21.482229000,-22.303595000,-23.131319000,-23.964746000,
       -10.487522000, -9.995517700, -9.546075800, -9.142738300, -8.789015800, -8.488280300, -8.243626600, -8.057736400, -7.932738800, -7.870089100, -7.870479100, -7.933791600, -8.059104900, -8.244744300, -8.488380400, -8.787153200, -9.137807800, -9.536838500, -9.980610800,-10.465477000,-10.987857000,-11.544304000,-12.131552000,-12.746535000,-13.386403000,-14.048522000,-14.730461000,-15.429990000,-16.145056000,-16.873772000,-17.614393000,-18.365305000,-19.125000000,-19.892065000,-20.665167000,
       -8.2761135, -8.1617889, -8.0474653, -7.9331408, -7.8188167, -7.7044926, -7.590168, -7.4758439, -7.3615193, -7.2471952, -7.1328712, -7.0185471, -6.93047, -6.9634271, -7.0481205, -7.1840248, -7.3703113, -7.6058726, -7.8893538, -8.2191906, -8.593646, -9.0108519, -9.4688473, -9.9656162,-10.499118,-11.067318,-11.668209,-12.299834,-12.960304,-13.647801,-14.360592,-15.097037, -15.85558,-16.634766,-17.433220,
       -3.4649999, -3.4649999, -3.4649999, -3.4649999, -3.4649999, -3.4649999, -3.4649999, -3.4649999, -3.4649999, -3.4649999, -3.4650371, -3.4858999, -3.5450351, -3.6422157, -3.7770717, -3.9490983, -4.1576643, -4.4020238, -4.6813278, -4.9946389, -5.3409443, -5.7191715, -6.1282015, -6.5668821, -7.0340405, -7.5284944, -8.0490627, -8.594574, -9.1638765, -9.7558413, -10.369367, -11.00339, -11.65688, -12.328848, -13.018344,
       -1.98, -1.98, -1.98, -1.98, -1.98, -1.98, -1.98, -1.9385700, -1.9628396, -2.0129194, -2.0886166, -2.1896639, -2.3157232, -2.4663875, -2.641187, -2.839591, -3.0610161, -3.3048291, -3.5703528, -3.8568728, -4.1636395, -4.4898763, -4.8347826, -5.1975379,-5.5773053,-5.9732347,-6.3844652,-6.8101263,-7.249341,-7.7012253,-8.1648865,-8.6394272,-9.1239376,-9.6175022, -10.119190,
       };
    /// <summary>
    /// These must match the lengths of ArrX and ArrY; the flat grid holds 35 * 14 = 490 entries.
    /// </summary>
    private const int NoOfXPoints = 35;
    private const int NoOfYPoints = 14;
    /// <summary>
    /// Mode flags for AvgInterpolation; only KCalculations subtracts the exponential term.
    /// </summary>
    private const int KCalculations = 0;
    private const int LCalculations = 1;
    /// <summary>
    /// Smallest registration fraction that is looked up directly; DgsCalculateI extrapolates below
    /// it.
    /// </summary>
    private const float EffectiveRegistrationLowerLimit = 0.05f;
    private const double E = 2.718281828459045;

    /// <summary>
    /// This calculates the Ers Value.
    /// </summary>
    /// <param name="soundpathInch">soundpath in inches</param>
    /// <param name="ratio">ratio</param>
    /// <param name="isSaturated">true if the value is saturated else false</param>
    /// <param name="probeEffectiveDiameterInInch"></param>
    /// <param name="specimenWedgeEquivalentHalfPathInMeter"></param>
    /// <param name="specimenNearFieldInMeter"></param>
    /// <param name="registrationLevelInMeter">resgistration level, in meter.</param>
    /// <returns>ers value</returns>
    public static float CalculateFbh(
      float soundpathInch,
      float ratio,
      out bool isSaturated,
      float probeEffectiveDiameterInInch,
      double specimenWedgeEquivalentHalfPathInMeter,
      double specimenNearFieldInMeter,
      double registrationLevelInMeter
      )
    {
      // The inch value is only needed for the fallback below; FindRegLevel receives the metre
      // value and converts it itself.
      float registrationLevelIn = (float)ConvertMeterToInch(registrationLevelInMeter);
      float regLevel = FindRegLevel((float)soundpathInch, ratio, out isSaturated, probeEffectiveDiameterInInch, specimenWedgeEquivalentHalfPathInMeter, specimenNearFieldInMeter, registrationLevelInMeter);
      // A negative result means the distance ratio or the dB value fell outside the grid. The
      // fallback scales by 10^(ratio/40): ratio 12 gives about 2.0 times the registration level,
      // and ratio 0 leaves it unchanged.
      if (regLevel < 0)
      {
        regLevel = (float)(registrationLevelIn * (float)System.Math.Pow(10, ratio / 40));
      }
      // isSaturated may already be true from FindRegLevel; this step can set it but never clears
      // it.
      if (regLevel > probeEffectiveDiameterInInch)
      {
        regLevel = (float)probeEffectiveDiameterInInch;
        isSaturated = true;
      }
      return regLevel;
    }

    /// <summary>
    /// Returns a grid-derived length in inches. It returns the full diameter with isSaturated set
    /// when the value is above the top row, and -1 when the point lies outside the grid.
    /// </summary>
    private static float FindRegLevel(float peakDepthIn, float overShoot, out bool isSaturated, double probeEffectiveDiameterInInch, double specimenWedgeEquivalentHalfPathInMeter, double specimenNearFieldInMeter, double registrationLevelInMeter)
    {
      // Cleared first, so only the saturated return below leaves it set.
      isSaturated = false;

      float specimenWedgeEquivalentHalfPathInInch = (float)ConvertMeterToInch(specimenWedgeEquivalentHalfPathInMeter);
      float specimenNearFieldInInch = (float)ConvertMeterToInch(specimenNearFieldInMeter);
      // Distance normalised by the near field: 0.8 in depth plus 0.2 in wedge half path over a 1.0
      // in near field gives 1.0, which FindXIndex places in column 6 (ArrX 0.9899 to 1.0488).
      float reflectorToNfRatio = (peakDepthIn + specimenWedgeEquivalentHalfPathInInch) / specimenNearFieldInInch;
      // Registration level expressed as a fraction of the effective diameter, the same scale as
      // ArrY.
      float regLevel = (float)((ConvertMeterToInch(registrationLevelInMeter)) / probeEffectiveDiameterInInch);
      
      int i = FindXIndex(reflectorToNfRatio);
      if (i < 0)
      {
        return -1;
      }
      float v;
      // v is the overshoot measured against the curve for this registration fraction; it is passed
      // on to Interpolate.
      int j = FindYIndex(i, overShoot, regLevel, out v);
      if (j < 0)
      {
        return -1;
      }
      // NoOfYPoints is one past the last row and signals v at or above the top row.
      if (j == NoOfYPoints)
      {
        isSaturated = true;
        return (float)probeEffectiveDiameterInInch;
      }
      // Interpolate yields a fraction of the diameter; multiplying turns it back into inches.
      return (Interpolate(i, j, reflectorToNfRatio, v) * (float)probeEffectiveDiameterInInch);
    }

    /// <summary>
    /// Grid lookup in two steps. First, rows y and y+1 are each interpolated along ArrX at ratio a,
    /// giving dB values b and bPrime. Then the ArrY fraction at dB value v is found between those
    /// two. FindXIndex limits x to 33 and FindYIndex limits y to 12 here, so x+1 and y+1 stay
    /// inside the arrays.
    /// </summary>
    private static float Interpolate(int x, int y, float a, float v)
    {
      //first interpolation
      float x1 = ArrX[x];
      var db = (float)ArrUniversalDgSptr1D[(y * NoOfXPoints) + x];
      float x2 = ArrX[x + 1];
      var da = (float)ArrUniversalDgSptr1D[(y * NoOfXPoints) + x + 1];

      float b = StraightLineFit(x1, x2, db, da, a);


      //second interpolation
      float y1 = ArrY[y];
      db = (float)ArrUniversalDgSptr1D[((y + 1) * NoOfXPoints) + x];
      da = (float)ArrUniversalDgSptr1D[((y + 1) * NoOfXPoints) + x + 1];
      float bPrime = StraightLineFit(x1, x2, db, da, a);
      float y2 = ArrY[y + 1];
      // The dB values act as x and the ArrY fractions as y, so the fit runs in reverse. For
      // example, b = -20, bPrime = -18 and v = -19 give a value halfway between ArrY[y] and
      // ArrY[y+1].
      return StraightLineFit(b, bPrime, y1, y2, v); //finally interpolating
    }

    /// <summary>
    /// Evaluates the line through (x1, y1) and (x2, y2) at fX, extrapolating outside [x1, x2].
    /// Equal x1 and x2 divide by zero, which in float arithmetic gives infinity or NaN rather than
    /// an exception.
    /// </summary>
    private static float StraightLineFit(float x1, float x2, float y1, float y2, float fX)
    {
      float m = 0;
      float fY = y1;
      m = (y2 - y1) / (x2 - x1);
      return fY + (m * (fX - x1));
    }

    /// <summary>
    /// Returns i-1 such that ArrX[i-1] &lt; a &lt;= ArrX[i], with a equal to ArrX[0] mapped to 0.
    /// Values below 0.7 or above the last entry give -1. The result is at most 33.
    /// </summary>
    private static int FindXIndex(float a)
    {
      if (a < ArrX[0]) return -1;
      for (int i = 1; i < NoOfXPoints; i++)
      {
        if (a <= ArrX[i])
        {
          return i - 1;
        }
      }
      return -1;
    }

    /// <summary>
    /// Finds the highest row whose grid value in column x is at most v. It returns NoOfYPoints when
    /// v is at or above row 13 and -1 when v is below row 0. Because the top row is tested before
    /// the loop, the loop can only return rows 0 to 12.
    /// </summary>
    private static int FindYIndex(int x, float db, float currentReg, out float v)
    {
      // The curve is evaluated at the column's lower bound ArrX[x], not at the exact ratio that
      // Interpolate uses later.
      v = db - DgsCalculateI(ArrX[x], currentReg);
      if (v >= ArrUniversalDgSptr1D[(NoOfYPoints - 1) * NoOfXPoints + x])
      {
        return NoOfYPoints;
      }
      for (int y = NoOfYPoints - 1; y >= 0; y--)
      {
        if (v >= ArrUniversalDgSptr1D[y * NoOfXPoints + x])
        {
          return y;
        }
      }

      return -1;
    }

    /// <summary>
    /// Below 0.05 the curve is taken at 0.05 and raised by 40 dB per decade of g. For g = 0.025,
    /// log10(0.5) is about -0.301 and adb about -12.04, so the result is AVG(a, 0.05) + 12.04.
    /// AVG_Calculate therefore receives no fraction under 0.05 from here.
    /// </summary>
    private static float DgsCalculateI(float a, float g)
    {
      float lGdb;
      if (g < EffectiveRegistrationLowerLimit)
      {
        lGdb = AVG_Calculate(a, EffectiveRegistrationLowerLimit);
        double vv = Math.Log10(g / EffectiveRegistrationLowerLimit);
        float adb = 40 * (float)vv;
        lGdb -= adb;
      }
      else
      {
        lGdb = AVG_Calculate(a, g);
      }
      return lGdb;
    }

    // Calculation of GC(KC) of Avg DGS
    private static float AVG_Calculate(float fA1, float fG1)
    {
      // Maps the ratio to a log scale, evaluates the curve for fraction fG1 and multiplies by
      // 4.95. Inside [0, 1] it blends two adjacent ArrAvgTable rows; outside that range it uses
      // fixed formulas.
      double fGC1, fAL;
      double fA = fA1;
      double fG = fG1;
      double fFL2 = 3.1733537;
      // fA = 3.1733537 * ln(10 * ratio); for ratio 1 this is 3.1733537 * 2.302585, about 7.307.
      fA = fFL2 * System.Math.Log(10.0 * fA);
      // DgsCalculateI replaces fractions below 0.05, so in practice this branch is reached by
      // fractions above 1.
      if ((fG < 0.0) || (fG > 1.0))
      { // fG1 outside range
        double mfg_max = ArrAvgTable[0, 1];
        double fminmax = ArrAvgTable[0, 2];
        // Below 7.35 on the log scale the curve is flat at row 0's GGAMMA, 0.4.
        if (fA < mfg_max)
        { //curve for 8-10 mf
          fAL = fminmax;
        }
        else if (fA >= 12.4)
        { //curve for 1,25-1,4 mf
          if (fG < 0.0)
          {
            fAL = (0.552 * fA) - 4.8;
          }
          else
          {
            double fA2 = fA / 7.307;
            double fGdBref = 0.43429 * System.Math.Log(20.0 * Math.PI * fG * fG);
            fAL = (0.552 * fA) - 4.8;
            if (fA2 > fGdBref)
              fAL += 4.04 * (fA2 - fGdBref);
          }
        }
        else
        {
          //interpolation
          double fGMIN = 1.0;
          // Between 7.35 and 12.4, fMFG and fGMIN are both 1, so the log term below is 0 divided
          // by -ln 0.8. fAL therefore equals row 0's K-mode value.
          double fGGC1 = AvgInterpolation(0, fA, KCalculations);
          double fMFG = 1.0;
          double fMFGMIN = ArrAvgTable[0, 0];
          fAL = fGGC1 - (fGGC1 * (System.Math.Log(fMFG) - System.Math.Log(fGMIN)) / (System.Math.Log(fMFG) - System.Math.Log(fMFGMIN)));
        }
      }
      else
      {
        // Walks the descending key column to the first key not above fG; fGMAX keeps the key of
        // the row before it, or 0 when the walk stops at row 0. For fG = 0.5 the walk passes 0.8
        // and 0.6 and stops at i = 2 (key 0.48) with fGMAX = 0.6. Since the last keys are 0.05,
        // any fG of at least 0.05 stops by row 12.
        int i = 0;
        double fGMAX = 0;
        while (fG < ArrAvgTable[i, 0])
        {
          fGMAX = ArrAvgTable[i, 0];
          i++;
        }
        double fGGC1 = AvgInterpolation(i, fA, KCalculations);
        double fMFG = ArrAvgTable[i, 0];
        double fGGC2;
        double fGDELTA = 0.8;
        // Row 0 (key 0.8) has no previous key, so 1.0 becomes the upper bound, which also keeps
        // ln(0) from fGMAX = 0 out of the formula. The comparison with double.Epsilon amounts to
        // exact equality with the table's 0.8.
        if (System.Math.Abs(fMFG - fGDELTA) < double.Epsilon)
        {
          fGGC2 = 1.0;
        }
        else
        {
          fGGC2 = fGMAX;
        }

        double fGC2 = AvgInterpolation(i + 1, fA, LCalculations);
        // Log-linear blend between the row-i K value (reached at fG = fGGC2) and the row-(i+1) L
        // value (reached at fG = fMFG). For fG = 0.5 the weight is (ln 0.6 - ln 0.5) / (ln 0.6 -
        // ln 0.48), about 0.182 / 0.223 = 0.82, so fAL lies 82% of the way from fGGC1 to fGC2.
        fAL = fGGC1 - ((fGGC1 - fGC2) * (System.Math.Log(fGGC2) - System.Math.Log(fG)) / (System.Math.Log(fGGC2) - System.Math.Log(fMFG)));
      }
      // The scaled value is what FindYIndex subtracts from the overshoot before comparing with the
      // grid.
      fGC1 = 4.95 * fAL;

      return (float)fGC1;
    }

    /// <summary>
    /// Evaluates the curve of one ArrAvgTable row at log position a1. Rows keyed 0.6 or more are
    /// constant at GGAMMA up to MFDELTA, and the row keyed 0.48 follows -0.126 * a1 + 2.45 up to
    /// MFDELTA. From SL5DELTA on, the curve is linear. Between these, it is a hyperbola centred on
    /// MFDELTA.
    /// </summary>
    private static double AvgInterpolation(int i, double a1, int calculationMode)
    {
      double fGC2;
      double GGDELTA = ArrAvgTable[i, 0];
      double MFDELTA = ArrAvgTable[i, 1];
      double SL5DELTA = ArrAvgTable[i, 5];
      double GGAMMA = ArrAvgTable[i, 2];
      double MFGAMMA = ArrAvgTable[i, 3];
      double SL5GAMMA = ArrAvgTable[i, 6];
      double SL3GAMMA = ArrAvgTable[i, 4];


      // Row 0 at a1 = 7.307: key 0.8 is at least 0.6 and 7.307 <= 7.35, so the result is 0.4.
      if (GGDELTA >= 0.6 && a1 <= MFDELTA)
      {//curve 8mf
        fGC2 = GGAMMA;
      }
      else if (System.Math.Abs(GGDELTA - 0.48) < double.Epsilon && a1 <= MFDELTA)
      {//curve 4,16mf and
                                                                    //curve 4,0mf
        fGC2 = -0.126 * a1 + 2.45;
      }
      else if (a1 >= SL5DELTA)
      {
        // Straight continuation with slope 1.106: row 0 at a1 = 14.5 gives 1.106 * (14.5 - 13.5) +
        // 2.82 = 3.926.
        fGC2 = 1.106 * (a1 - (double)SL5DELTA) + SL5GAMMA;
      }
      else
      {
        // This computes MFGAMMA * sqrt(1 + ((a1 - MFDELTA) / SL3GAMMA)^2). Adding GGAMMA - MFGAMMA
        // makes the curve equal GGAMMA at a1 = MFDELTA. For row 4 at a1 = 7.9 it gives 1.9 + (1.85
        // - 1.9) = 1.85.
        fGC2 = (double)(MFGAMMA * MFGAMMA);
        fGC2 = System.Math.Sqrt(fGC2 + (fGC2 * ((a1 - (double)MFDELTA) * (a1 - MFDELTA))
                                    / ((double)SL3GAMMA * (double)SL3GAMMA)));
        fGC2 = fGC2 + (GGAMMA - (double)MFGAMMA);

        // K mode subtracts 0.11 * e^((a1 - 12.4) / 2), which is 0.11 at a1 = 12.4 and about 0.0116
        // at a1 = 7.9. AVG_Calculate uses K mode for row i and L mode for row i+1.
        if (calculationMode == KCalculations)
          fGC2 = fGC2 - 0.11 * System.Math.Pow(E, (a1 - 12.400000000000000) / 2);
      }
      return fGC2;
    }

    private static double ConvertMeterToInch(double valueInMeter)
    {
      return UnitUtils.Convert(valueInMeter, UnitType.meter, UnitType.inch);
    }
  }
}
