namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/XMLSchema.xsd")]
    public enum EventIdentificationTypeEventActionCode {
        
        /// <remarks/>
        C,
        
        /// <remarks/>
        R,
        
        /// <remarks/>
        U,
        
        /// <remarks/>
        D,
        
        /// <remarks/>
        E,
    }
}
