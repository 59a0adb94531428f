/*
 * Names the curve shapes a regression can take: linear, logarithmic or power.
 */
namespace RalnoDor.Utilities.Regression
{
    public enum RegressionType
    {
        Linear,
        Logarithmic,
        Power
    }
}
