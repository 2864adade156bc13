namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        /// <remarks/>
        ActorConfig,
        
        /// <remarks/>
        ActorStartStop,
        
        /// <remarks/>
        AuditLogUsed,
        
        /// <remarks/>
        BeginStoringInstances,
        
        /// <remarks/>
        DICOMInstancesDeleted,
        
        /// <remarks/>
        DICOMInstancesUsed,
        
        /// <remarks/>
        DicomQuery,
        
        /// <remarks/>
        Export,
        
        /// <remarks/>
        Import,
        
        /// <remarks/>
        InstancesSent,
        
        /// <remarks/>
        InstancesStored,
        
        /// <remarks/>
        NetworkEntry,
        
        /// <remarks/>
        OrderRecord,
        
        /// <remarks/>
        PatientRecord,
        
        /// <remarks/>
        ProcedureRecord,
        
        /// <remarks/>
        SecurityAlert,
        
        /// <remarks/>
        StudyDeleted,
        
        /// <remarks/>
        UserAuthenticated,
    }
}
