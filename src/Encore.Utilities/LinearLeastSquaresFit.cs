using System.Collections.Generic;
using System.Linq;

namespace Encore.Utilities
{
    public static class LinearLeastSquaresFit
    {
        /// <summary>
        /// Finds the line y = yIntercept + slope * x that fits the points best by ordinary least squares.
        /// </summary>
        public static void FindBestFitLine(IList<double> xValues, IList<double> yValues, ref double yIntercept, ref double slope)
        {
            double xMean = xValues.Average();
            double yMean = yValues.Average();
            double sumOfProducts = 0;
            double sumOfSquares = 0;

            for (int i = 0; i < xValues.Count; i++)
            {
                sumOfProducts += (xValues[i] - xMean) * (yValues[i] - yMean);
                sumOfSquares += (xValues[i] - xMean) * (xValues[i] - xMean);
            }

            slope = sumOfSquares == 0 ? 0 : sumOfProducts / sumOfSquares;
            yIntercept = yMean - slope * xMean;
        }
    }
}
