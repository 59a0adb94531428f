/*
 * Describes one numbered segment built around a parameter object of reference type T, with
 * spacing, start number, letter and text-trimming settings. The constructors chain, so each longer
 * overload first runs the shorter one and then sets its extra fields. Equality and hashing here
 * rest only on Parameter. Two parts with the same parameter but a different Guid, prefix or
 * settings therefore compare equal, unlike the Guid-based equality of the base type.
 */
using System;

namespace RalnoDor.CommonControls.DTO
{
    public class NumberingPart<T> : NamingPart, IEquatable<NumberingPart<T>> where T : class
    {
        public bool IsMainCalculatedPart { get; set; }
        public T Parameter { get; set; }
        public int Spaces { get; set; }
        /// <summary>
        /// Starts at 1 unless a caller or constructor sets another value; the parameterless and
        /// parameter-only constructors keep this default.
        /// </summary>
        public int StartNr { get; set; } = 1;
        public bool AppendUnits { get; set; }
        public bool Letters { get; set; }
        public string SplitBy { get; set; }
        public int TakeMember { get; set; }
        public int TakeSymbols { get; set; }
        public int RemoveSymbols { get; set; }
        public bool LineBreak { get; set; }


        public NumberingPart()
        {

        }

        public NumberingPart(T parameter)
        {
            this.Parameter = parameter;
        }

        public NumberingPart(T parameter, string guid) : this(parameter)
        {
            this.Guid = guid;
        }

        public NumberingPart(T parameter, bool isMainCalculatedPart) : this(parameter)
        {
            this.IsMainCalculatedPart = isMainCalculatedPart;
        }
        public NumberingPart(T parameter, int spaces, int startNr, string prefix, string suffix, bool letters) : this(parameter)
        {
            this.Spaces = spaces;
            this.Prefix = prefix;
            this.StartNr = startNr;
            this.Suffix = suffix;
            this.Letters = letters;
        }

        public NumberingPart(T parameter, int spaces, int startNr, string prefix, string suffix, bool letters, string splitBy, int takeMember, int takeSymbols, int removeSymbols) : this(parameter, spaces, startNr, prefix, suffix, letters)
        {
            SplitBy = splitBy;
            TakeMember = takeMember;
            TakeSymbols = takeSymbols;
            RemoveSymbols = removeSymbols;
        }

        public NumberingPart(T parameter, int spaces, int startNr, string prefix, string suffix, bool letters, string splitBy, int takeMember, int takeSymbols, int removeSymbols, bool lineBreak) : this(parameter, spaces, startNr, prefix, suffix, letters, splitBy, takeMember, takeSymbols, removeSymbols)
        {
            LineBreak = lineBreak;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as NumberingPart<T>);
        }

        public bool Equals(NumberingPart<T> other)
        {
            // Compares the hash codes of the two Parameter values, so equality follows Parameter's
            // GetHashCode. A null other gives a null on the right, and the comparison is false.
            return GetHashCode() == other?.GetHashCode();
        }

        public override int GetHashCode()
        {
            return this.Parameter.GetHashCode();
        }
    }
}
