/*
 * Checks that an object's text parses as a double. It returns true with CheckMessage left empty,
 * or false with a fixed message.
 */
using RalnoDor.Common.ValueChecking.Interfaces;

namespace RalnoDor.Common.ValueChecking.Implementations
{
    public class DoubleValueChecker : IValueCheckForObject
    {
        #region Fields
        private string _checkMessage;
        #endregion Fields

        #region Properties

        public string CheckMessage
        {
            get
            {
                return _checkMessage;
            }
            set
            {
                _checkMessage = value;
            }
        }

        #endregion Properties
        #region Methods

        public bool CheckValue(object val)
        {
            CheckMessage = string.Empty;
            try
            {
                if (val != null)
                {
                    string newVal = val.ToString();
                    double checkVal = 0.0;
                    // TryParse uses the current culture, so the accepted decimal separator depends
                    // on it; null, "abc" and "" all fall through to the message below.
                    if (double.TryParse(newVal, out checkVal))
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            
            _checkMessage = "Value is not a number";
            return false;
        }

        #endregion Methods
    }
}
