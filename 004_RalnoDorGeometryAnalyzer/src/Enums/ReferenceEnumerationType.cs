namespace RalnoDor.GeometryAnalyzer.Enums
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public enum ReferenceEnumerationType {
        
        /// <remarks/>
        Qmin,
        
        /// <remarks/>
        Qmax,
    }
}
