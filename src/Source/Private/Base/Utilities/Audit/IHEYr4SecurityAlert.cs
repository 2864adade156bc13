namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class IHEYr4SecurityAlert {
        
        private string alertTypeField;
        
        private UserType userField;
        
        private string descriptionField;

        /// <remarks/>
        public string AlertType {
            get {
                return this.alertTypeField;
            }
            set {
                this.alertTypeField = value;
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
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }
}
