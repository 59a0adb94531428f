/*
 * Wraps a boolean check outcome with an optional message and, through the IValidationResult
 * interface, throws InvalidOperationException when the caller asserts the opposite outcome.
 */
using System;

namespace OfficeOpenXml.Utils
{
    public class ValidationResult : IValidationResult
    {
        bool _result;
        string _errorMessage;

        public ValidationResult(bool result)
            : this(result, null)
        {
        }
        public ValidationResult(bool result, string errorMessage)
        {
            _result = result;
            _errorMessage = errorMessage;
        }

        /// <summary>
        /// A null or empty message gives the exception's default text; otherwise the stored message
        /// is used.
        /// </summary>
        private void Throw()
        {
            if (string.IsNullOrEmpty(_errorMessage))
            {
                throw new System.InvalidOperationException();
            }
            else
            {
                throw new System.InvalidOperationException(_errorMessage);
            }
        }

        void IValidationResult.IsTrue()
        {
            if (!_result)
            {
                Throw();
            }
        }

        /// <summary>
        /// Passes only when the stored result is false.
        /// </summary>
        void IValidationResult.IsFalse()
        {
            if (_result)
            {
                Throw();
            }
        }
    }
}
