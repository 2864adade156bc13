namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum IHEYr4PatientRecordObjectAction {
        
        /// <remarks/>
        Create,
        
        /// <remarks/>
        Modify,
        
        /// <remarks/>
        Access,
        
        /// <remarks/>
        Delete,
    }
}
