/*
 * Wraps the identity string of a parameter, and equality and hashing use the ordinal string
 * comparison of Value.
 */
namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    public class SMParameterId
    {
        public string Value;

        public SMParameterId() { }
        public SMParameterId(string value)
        {
            Value = value;
        }

        public override bool Equals(object obj)
        {
            return obj is SMParameterId && ((SMParameterId)obj).Value == Value;
        }

        public static bool operator ==(SMParameterId param1, SMParameterId param2)
        {
            // Two null references are equal, while null compared with an instance is not.
            if (ReferenceEquals(param1, null))
                return ReferenceEquals(param2, null);
            return param1.Equals(param2);
        }
        public static bool operator !=(SMParameterId param1, SMParameterId param2)
        {
            return !(param1 == param2);
        }

        public override int GetHashCode()
        {
            // Matches Equals, so equal Value strings give equal hashes.
            return Value.GetHashCode();
        }


    }
}
