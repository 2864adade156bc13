namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class IHEYr4PatientRecord {
        
        private IHEYr4PatientRecordObjectAction objectActionField;
        
        private PatientType patientField;
        
        private UserType userField;

        /// <remarks/>
        public IHEYr4PatientRecordObjectAction ObjectAction {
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
