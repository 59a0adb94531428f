using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.PartParsers.PartProfileProvider
{
    /// <summary>
    /// Gives a part's profile on its datum plane, by the part's position vectors.
    /// </summary>
    public interface IPartProfileByVectorsProvider : IValueProvider<PartParserArgs, ProfileByVectors>
    {
    }
}
