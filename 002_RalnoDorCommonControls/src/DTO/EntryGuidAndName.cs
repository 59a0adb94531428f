/*
 * Holds an identifier string and a display name. Two entries are equal when their Guid strings
 * match, so Name plays no part in equality or hashing.
 */
using System;

namespace RalnoDor.CommonControls.DTO
{
    public class EntryGuidAndName : IEquatable<EntryGuidAndName>
    {
        public string Guid { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return $"{Name} - {Guid}";
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EntryGuidAndName);
        }

        public bool Equals(EntryGuidAndName other)
        {
            return Guid == other?.Guid;
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }
    }
}
