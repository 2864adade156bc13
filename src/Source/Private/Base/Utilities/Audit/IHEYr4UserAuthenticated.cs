namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class IHEYr4UserAuthenticated {
        
        private string localUsernameField;
        
        private IHEYr4UserAuthenticatedAction actionField;

        /// <remarks/>
        public string LocalUsername {
            get {
                return this.localUsernameField;
            }
            set {
                this.localUsernameField = value;
            }
        }
        
        /// <remarks/>
        public IHEYr4UserAuthenticatedAction Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
    }
}
