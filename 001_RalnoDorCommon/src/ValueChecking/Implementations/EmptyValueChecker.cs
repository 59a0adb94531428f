/*
 * Accepts every value: CheckValue always returns true and never assigns CheckMessage, which stays
 * null unless a caller sets it.
 */
using RalnoDor.Common.ValueChecking.Interfaces;

namespace RalnoDor.Common.ValueChecking.Implementations
{
    public class EmptyValueChecker : IValueCheckForObject
    {
        #region Properties

        public string CheckMessage { get; set; }

        #endregion Properties

        #region Methods

        public bool CheckValue(object val)
        {
            return true;
        }
        #endregion Methods
    }
}
