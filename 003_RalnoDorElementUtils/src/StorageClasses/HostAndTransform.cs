using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils.StorageClasses
{
    /// <summary>
    /// A host and the transform of the link it is in; the transform is null for a host of the document itself.
    /// </summary>
    public class HostAndTransform
    {
        public HostAndTransform(HostObject host, Transform transform)
        {
            Host = host;
            Transform = transform;
        }

        public HostObject Host { get; }

        public Transform Transform { get; }
    }
}
