/*
 * Finds the wet bulb temperature by searching upward from 0 in 0.1 degree steps. Each candidate is
 * turned into the relative humidity it implies at 1013 hPa, and the first candidate that reaches
 * the given humidity is returned. Input outside the accepted range yields 0, and the result is
 * kept within -20 to 100.
 */
using System;

namespace nsWetBulb
{
    /// <summary>
    /// This class provides a method to compute wet bulb temperature
    /// </summary>
    public class cWetBulb
    {
        /// <summary>Struct containing limit of variables </summary>
        public struct xPARAMETER_LIMIT
        {
            public const double TEMPERATURE_MAX = 100.0f;
            public const double TEMPERATURE_MIN = -20.0f;
            public const double RH_MAX = 100.0f;
            public const double RH_MIN = 0.0f;
            public const double X_MAX = 1000f;
            public const double X_MIN = 0f;
            public const double PERCENT_MAX = 100.0f;
            public const double PERCENT_MIN = 0.0f;
        }
        /// <summary>
        /// Compute the wet bulb termpurature from relative humidity and dry bulb tempearature
        /// </summary>
        /// <param name="dTdry">Dry bulb temperature</param>
        /// <param name="dInRH">Relative humidity</param>
        /// <returns>The resulting wet bulb temperature</returns>
        public static double dGetWetBulbTemperature(double dTdry, double dInRH)
        {
            double dPatm = 1013.0;
            double dTwb;
            double B, difference;
            double percent_result = 0;

            dTwb = 0;

            // Only dry temperatures from 0 to 100 and humidities from 0 to 100 are searched;
            // anything else returns 0.
            if ((dTdry >= 0.0) && (dTdry <= xPARAMETER_LIMIT.TEMPERATURE_MAX)
                && (dInRH >= xPARAMETER_LIMIT.RH_MIN) && (dInRH <= xPARAMETER_LIMIT.RH_MAX))
            {
                //CALCULATE SATURATION PRESSURE ...
                for (dTwb = 0.0; dTwb <= dTdry; dTwb += 0.1)
                {
                    //SUBTRACT FROM TBT, UNTIL PERCENT MATCHED, THEN WE GOT WET BULB
                    B = 6.112 * Math.Exp((17.67 * dTdry) / (dTdry + 243.5));
                    double vapour_pressure = 6.112 * Math.Exp((17.67 * dTwb) / (dTwb + 243.5));
                    // Saturation pressure at the candidate minus the psychrometer term 0.00066 ·
                    // Patm · (Tdry − Twb) · (1 + 0.00115 · Twb).
                    difference = vapour_pressure - (dPatm * (dTdry - dTwb) * 0.00066) * (1 + (0.00115 * dTwb));

                    // Example: at Tdry 20, B is about 23.4 hPa. At Twb 0 the difference is 6.112 −
                    // 13.37 ≈ −7.3, which gives about −31 percent. At Twb 20 the correction term
                    // vanishes and the result is 100 percent, so a humidity of 100 returns about
                    // the dry temperature.
                    percent_result = 100 * difference / B;    // calculate percentage ...

                    // loop round until percent matches
                    if ((percent_result >= dInRH) || (percent_result >= xPARAMETER_LIMIT.RH_MAX)) {
                        // temperature found
                        break;
                    }
                }
            }
            else
            {
                dTwb = 0;
            }
            // If no step matches, the loop ends with dTwb one step above dTdry before these limits
            // are applied.
            if (dTwb > xPARAMETER_LIMIT.TEMPERATURE_MAX) {
                dTwb = xPARAMETER_LIMIT.TEMPERATURE_MAX;
            }
            if (dTwb<xPARAMETER_LIMIT.TEMPERATURE_MIN) {
                dTwb = xPARAMETER_LIMIT.TEMPERATURE_MIN;
            }

            return dTwb;
        }
    }
}
