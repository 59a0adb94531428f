/*
 * Adds prefix and suffix text to an entry, and shows only its Name when converted to text.
 */
namespace RalnoDor.CommonControls.DTO
{
    public class NamingPart : EntryGuidAndName
    {
        public string Prefix { get; set; }
        public string Suffix { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
