namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class IHEYr4ProcedureRecord {
        
        private IHEYr4ProcedureRecordObjectAction objectActionField;
        
        private string placerOrderNumberField;
        
        private string fillerOrderNumberField;
        
        private string sUIDField;
        
        private string accessionNumberField;
        
        private PatientType patientField;
        
        private UserType userField;

        /// <remarks/>
        public IHEYr4ProcedureRecordObjectAction ObjectAction {
            get {
                return this.objectActionField;
            }
            set {
                this.objectActionField = value;
            }
        }
        
        /// <remarks/>
        public string PlacerOrderNumber {
            get {
                return this.placerOrderNumberField;
            }
            set {
                this.placerOrderNumberField = value;
            }
        }
        
        /// <remarks/>
        public string FillerOrderNumber {
            get {
                return this.fillerOrderNumberField;
            }
            set {
                this.fillerOrderNumberField = value;
            }
        }
        
        /// <remarks/>
        public string SUID {
            get {
                return this.sUIDField;
            }
            set {
                this.sUIDField = value;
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
