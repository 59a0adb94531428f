using System;
using System.Collections.Generic;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// A list of sort and mark parameters; two parameters are the same when their ids are.
    /// </summary>
    [Serializable]
    public class SMParameters : List<SMParameter>
    {
        public void AddIfNotContains(SMParameter parameter)
        {
            if (!Contains(parameter))
            {
                Add(parameter);
            }
        }

        public void AddRangeIfNotContains(IEnumerable<SMParameter> parameters)
        {
            foreach (SMParameter parameter in parameters)
            {
                AddIfNotContains(parameter);
            }
        }

        /// <summary>
        /// Each parameter is replaced by the same one of the available (with its current names and types); those not
        /// available are removed.
        /// </summary>
        public void FixAndRemoveNonAvailable(SMParameters availableParameters)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                int index = availableParameters.IndexOf(this[i]);
                if (index < 0)
                {
                    RemoveAt(i);
                }
                else
                {
                    this[i] = availableParameters[index];
                }
            }
        }

        /// <summary>
        /// Removes the parameters no element was found to have.
        /// </summary>
        public void RemoveNotExisting()
        {
            RemoveAll(x => !x.Exists);
        }
    }
}
