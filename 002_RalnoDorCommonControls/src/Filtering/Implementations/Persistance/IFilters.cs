/*
 * Exposes a settable list of persisted filter rules, each carrying a boolean operation.
 */
using System.Collections.Generic;

namespace RalnoDor.CommonControls.Filtering.Implementations.Persistance
{
    public interface IFilters
    {
        List<PersistedFilterWithBooleanOperation> Filters { get; set; }
    }

}
