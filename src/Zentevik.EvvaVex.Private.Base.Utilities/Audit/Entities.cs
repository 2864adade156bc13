namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit {
  using System;
  using System.ComponentModel;
  using System.Xml.Serialization;

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
  public class IHEYr4 {
    
    private object itemField;
    
    private ItemChoiceType itemElementNameField;
    
    private string hostField;
    
    private System.DateTime timeStampField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("ActorConfig", typeof(IHEYr4ActorConfig))]
    [System.Xml.Serialization.XmlElementAttribute("ActorStartStop", typeof(IHEYr4ActorStartStop))]
    [System.Xml.Serialization.XmlElementAttribute("AuditLogUsed", typeof(IHEYr4AuditLogUsed))]
    [System.Xml.Serialization.XmlElementAttribute("BeginStoringInstances", typeof(IHEYr4BeginStoringInstances))]
    [System.Xml.Serialization.XmlElementAttribute("DICOMInstancesDeleted", typeof(InstancesAction))]
    [System.Xml.Serialization.XmlElementAttribute("DICOMInstancesUsed", typeof(InstancesAction))]
    [System.Xml.Serialization.XmlElementAttribute("DicomQuery", typeof(IHEYr4DicomQuery))]
    [System.Xml.Serialization.XmlElementAttribute("Export", typeof(IHEYr4Export))]
    [System.Xml.Serialization.XmlElementAttribute("Import", typeof(IHEYr4Import))]
    [System.Xml.Serialization.XmlElementAttribute("InstancesSent", typeof(IHEYr4InstancesSent))]
    [System.Xml.Serialization.XmlElementAttribute("InstancesStored", typeof(IHEYr4InstancesStored))]
    [System.Xml.Serialization.XmlElementAttribute("NetworkEntry", typeof(IHEYr4NetworkEntry))]
    [System.Xml.Serialization.XmlElementAttribute("OrderRecord", typeof(IHEYr4OrderRecord))]
    [System.Xml.Serialization.XmlElementAttribute("PatientRecord", typeof(IHEYr4PatientRecord))]
    [System.Xml.Serialization.XmlElementAttribute("ProcedureRecord", typeof(IHEYr4ProcedureRecord))]
    [System.Xml.Serialization.XmlElementAttribute("SecurityAlert", typeof(IHEYr4SecurityAlert))]
    [System.Xml.Serialization.XmlElementAttribute("StudyDeleted", typeof(InstancesAction))]
    [System.Xml.Serialization.XmlElementAttribute("UserAuthenticated", typeof(IHEYr4UserAuthenticated))]
    [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
    public object Item {
      get {
        return this.itemField;
      }
      set {
        this.itemField = value;
      }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public ItemChoiceType ItemElementName {
      get {
        return this.itemElementNameField;
      }
      set {
        this.itemElementNameField = value;
      }
    }
    
    /// <remarks/>
    public string Host {
      get {
        return this.hostField;
      }
      set {
        this.hostField = value;
      }
    }
    
    /// <remarks/>
    public System.DateTime TimeStamp {
      get {
        return this.timeStampField;
      }
      set {
        this.timeStampField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4ActorConfig {
    
    private string descriptionField;
    
    private UserType userField;
    
    private string configTypeField;
    
    /// <remarks/>
    public string Description {
      get {
        return this.descriptionField;
      }
      set {
        this.descriptionField = value;
      }
    }
    
    /// <remarks/>
    public UserType User {
      get {
        return this.userField;
      }
      set {
        this.userField = value;
      }
    }
    
    /// <remarks/>
    public string ConfigType {
      get {
        return this.configTypeField;
      }
      set {
        this.configTypeField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4DicomQuery {
    
    private byte[] keysField;
    
    private RemoteNodeType requestorField;
    
    private string cUIDField;
    
    private string syntaxUIDField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
    public byte[] Keys {
      get {
        return this.keysField;
      }
      set {
        this.keysField = value;
      }
    }
    
    /// <remarks/>
    public RemoteNodeType Requestor {
      get {
        return this.requestorField;
      }
      set {
        this.requestorField = value;
      }
    }
    
    /// <remarks/>
    public string CUID {
      get {
        return this.cUIDField;
      }
      set {
        this.cUIDField = value;
      }
    }
    
    /// <remarks/>
    public string SyntaxUID {
      get {
        return this.syntaxUIDField;
      }
      set {
        this.syntaxUIDField = value;
      }
    }
  }
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4AuditLogUsed {
    
    private string usageField;

    private UserType userField;

    /// <remarks/>
    public string Usage {
      get {
        return this.usageField;
      }
      set {
        this.usageField = value;
      }
    }

    /// <remarks/>
    public UserType User {
      get {
        return this.userField;
      }
      set {
        this.userField = value;
      }
    }
  }
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4BeginStoringInstances : BeginStoringInstancesType {
    
    private RemoteNodeType rNodeField;
    
    private InstancesAction instanceActionDescriptionField;
    
    /// <remarks/>
    public RemoteNodeType RNode {
      get {
        return this.rNodeField;
      }
      set {
        this.rNodeField = value;
      }
    }
    
    /// <remarks/>
    public InstancesAction InstanceActionDescription {
      get {
        return this.instanceActionDescriptionField;
      }
      set {
        this.instanceActionDescriptionField = value;
      }
    }
  }

  /// <remarks/>
  [System.Xml.Serialization.XmlRootAttribute("InstanceActionDescription", Namespace="", IsNullable=false)]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class InstancesAction {
    
    private InstancesActionObjectAction objectActionField;
    
    private string accessionNumberField;
    
    private string[] sUIDField;
    
    private PatientType patientField;
    
    private UserType userField;
    
    private string[] cUIDField;
    
    private string numberOfInstancesField;

    private string[] mPPSUIDField;
    
    /// <remarks/>
    public InstancesActionObjectAction ObjectAction {
      get {
        return this.objectActionField;
      }
      set {
        this.objectActionField = value;
      }
    }
    
    /// <remarks/>
    public string AccessionNumber {
      get {
        return this.accessionNumberField;
      }
      set {
        this.accessionNumberField = value;
      }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("SUID")]
    public string[] SUID {
      get {
        return this.sUIDField;
      }
      set {
        this.sUIDField = value;
      }
    }
    
    /// <remarks/>
    public PatientType Patient {
      get {
        return this.patientField;
      }
      set {
        this.patientField = value;
      }
    }
    
    /// <remarks/>
    public UserType User {
      get {
        return this.userField;
      }
      set {
        this.userField = value;
      }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("CUID")]
    public string[] CUID {
      get {
        return this.cUIDField;
      }
      set {
        this.cUIDField = value;
      }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
    public string NumberOfInstances {
      get {
        return this.numberOfInstancesField;
      }
      set {
        this.numberOfInstancesField = value;
      }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("MPPSUID")]
    public string[] MPPSUID {
      get {
        return this.mPPSUIDField;
      }
      set {
        this.mPPSUIDField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4Export : MediaDescriptionType {

    private UserType userField;
    
    /// <remarks/>
    public UserType User {
      get {
        return this.userField;
      }
      set {
        this.userField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4Import : MediaDescriptionType {

    private UserType userField;
    
    /// <remarks/>
    public UserType User {
      get {
        return this.userField;
      }
      set {
        this.userField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4InstancesSent : RetrieveInstancesType {
    
    private RemoteNodeType rNodeField;
    
    private InstancesAction instanceActionDescriptionField;
    
    /// <remarks/>
    public RemoteNodeType RNode {
      get {
        return this.rNodeField;
      }
      set {
        this.rNodeField = value;
      }
    }
    
    /// <remarks/>
    public InstancesAction InstanceActionDescription {
      get {
        return this.instanceActionDescriptionField;
      }
      set {
        this.instanceActionDescriptionField = value;
      }
    }
  }
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4InstancesStored {
    
    private RemoteNodeType remoteNodeField;
    
    private InstancesAction instanceActionDescriptionField;
    
    /// <remarks/>
    public RemoteNodeType RemoteNode {
      get {
        return this.remoteNodeField;
      }
      set {
        this.remoteNodeField = value;
      }
    }
    
    /// <remarks/>
    public InstancesAction InstanceActionDescription {
      get {
        return this.instanceActionDescriptionField;
      }
      set {
        this.instanceActionDescriptionField = value;
      }
    }
  }
  
  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4NetworkEntry {
    
    private IHEYr4NetworkEntryMachineAction machineActionField;
    
    /// <remarks/>
    public IHEYr4NetworkEntryMachineAction MachineAction {
      get {
        return this.machineActionField;
      }
      set {
        this.machineActionField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class IHEYr4OrderRecord {
    
    private IHEYr4OrderRecordObjectAction objectActionField;
    
    private PatientType patientField;
    
    private UserType userField;
    
    /// <remarks/>
    public IHEYr4OrderRecordObjectAction ObjectAction {
      get {
        return this.objectActionField;
      }
      set {
        this.objectActionField = value;
      }
    }
    
    /// <remarks/>
    public PatientType Patient {
      get {
        return this.patientField;
      }
      set {
        this.patientField = value;
      }
    }
    
    /// <remarks/>
    public UserType User {
      get {
        return this.userField;
      }
      set {
        this.userField = value;
      }
    }
  }
}
