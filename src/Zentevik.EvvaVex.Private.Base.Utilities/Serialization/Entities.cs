namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit {
  using System;
  using System.ComponentModel;
  using System.Xml.Serialization;

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlRootAttribute("User", Namespace="", IsNullable=false)]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class UserType {
    
    private object itemField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("LocalUser", typeof(string))]
    [System.Xml.Serialization.XmlElementAttribute("RemoteNode", typeof(RemoteNodeType))]
    public object Item {
      get {
        return this.itemField;
      }
      set {
        this.itemField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class RemoteNodeType {
    
    private string iPField;
    
    private string hnameField;
    
    private string aETField;
    
    /// <remarks/>
    public string IP {
      get {
        return this.iPField;
      }
      set {
        this.iPField = value;
      }
    }
    
    /// <remarks/>
    public string Hname {
      get {
        return this.hnameField;
      }
      set {
        this.hnameField = value;
      }
    }
    
    /// <remarks/>
    public string AET {
      get {
        return this.aETField;
      }
      set {
        this.aETField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class PrinterType {
    
    private object itemField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("LocalPrinter", typeof(string))]
    [System.Xml.Serialization.XmlElementAttribute("Node", typeof(RemoteNodeType))]
    public object Item {
      get {
        return this.itemField;
      }
      set {
        this.itemField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class MediaDescriptionType {
    
    private string mediaIDField;
    
    private string mediaTypeField;
    
    private MediaDescriptionTypePatient[] patientField;
    
    private PrinterType destinationField;
    
    /// <remarks/>
    public string MediaID {
      get {
        return this.mediaIDField;
      }
      set {
        this.mediaIDField = value;
      }
    }
    
    /// <remarks/>
    public string MediaType {
      get {
        return this.mediaTypeField;
      }
      set {
        this.mediaTypeField = value;
      }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Patient")]
    public MediaDescriptionTypePatient[] Patient {
      get {
        return this.patientField;
      }
      set {
        this.patientField = value;
      }
    }
    
    /// <remarks/>
    public PrinterType Destination {
      get {
        return this.destinationField;
      }
      set {
        this.destinationField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class PatientType {
    
    private string patientIDField;
    
    private string patientNameField;
    
    /// <remarks/>
    public string PatientID {
      get {
        return this.patientIDField;
      }
      set {
        this.patientIDField = value;
      }
    }
    
    /// <remarks/>
    public string PatientName {
      get {
        return this.patientNameField;
      }
      set {
        this.patientNameField = value;
      }
    }
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public class MediaDescriptionTypePatient : PatientType {
    
    private string[] sUIDField;
    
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
  }

  /// <remarks/>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class BeginStoringInstancesType {
  }

  /// <remarks/>
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true), 
  System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  public class IHEYr4ActorStartStop {
    
    private string actorNameField;
    
    private IHEYr4ActorStartStopApplicationAction applicationActionField;
    
    private UserType userField;
    
    /// <remarks/>
    public string ActorName {
      get {
        return this.actorNameField;
      }
      set {
        this.actorNameField = value;
      }
    }
    
    /// <remarks/>
    public IHEYr4ActorStartStopApplicationAction ApplicationAction {
      get {
        return this.applicationActionField;
      }
      set {
        this.applicationActionField = value;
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
  public class RetrieveInstancesType {
  }
}
