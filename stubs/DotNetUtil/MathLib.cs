// Stand-in for the utility library's maths helpers (DotNetUtil assembly,
// Belnelia.SupplyChain.DotNet.Util): piecewise-linear interpolation in a table of points, used
// through PimsModel.Interpolate (PimsModel.Utilities.cs) for quality indexes, property curves and BLNXXX
// data.
//
// The result is Success for a point inside the table, LessThanMin / GreaterThanMax for a point
// beyond either end.
using Belnelia.SupplyChain.PIMS;

namespace Belnelia.SupplyChain.DotNet.Util
{
    public static class MathLib
    {
        /// <summary>
        /// Interpolates y at dX between the first nCount points (xArray[i], yArray[i]); x may rise or
        /// fall. Beyond the table the end segment is extended. dYbydX is the slope of the segment
        /// used (0 for a single point).
        /// </summary>
        public static InterpolationResult Interpolate(double[] xArray, double[] yArray, int nCount, double dX,
                                          out double dY, out double dYbydX)
        {
            if (nCount == 1)
            {
                dY = yArray[0];
                dYbydX = 0.0;
                return dX == xArray[0] ? InterpolationResult.Success : dX < xArray[0] ? InterpolationResult.LessThanMin : InterpolationResult.GreaterThanMax;
            }

            bool rising = xArray[nCount - 1] >= xArray[0];
            double xMin = rising ? xArray[0] : xArray[nCount - 1];
            double xMax = rising ? xArray[nCount - 1] : xArray[0];

            // Segment i runs from point i to point i + 1; take the first one that holds dX, or the
            // end segment on the side dX lies beyond.
            int seg = 0;
            if (dX > xMax)
            {
                seg = rising ? nCount - 2 : 0;
            }
            else if (dX < xMin)
            {
                seg = rising ? 0 : nCount - 2;
            }
            else
            {
                while (seg < nCount - 2 && (rising ? dX > xArray[seg + 1] : dX < xArray[seg + 1]))
                {
                    seg++;
                }
            }

            double dx = xArray[seg + 1] - xArray[seg];
            dYbydX = dx == 0.0 ? 0.0 : (yArray[seg + 1] - yArray[seg]) / dx;
            dY = yArray[seg] + dYbydX * (dX - xArray[seg]);

            return dX < xMin ? InterpolationResult.LessThanMin : dX > xMax ? InterpolationResult.GreaterThanMax : InterpolationResult.Success;
        }
    }
}
