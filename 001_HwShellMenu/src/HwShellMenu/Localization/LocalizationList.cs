namespace HwShellMenu.Localization {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="HwShellMenu.Localization.LanguageSource")]
    [System.Xml.Serialization.XmlRootAttribute("LocalizationSource", Namespace="HwShellMenu.Localization.LanguageSource", IsNullable=false)]
    public class LocalizationList {
        
        private LocalizationItem[] localizationItemField;
        
        private string languageCodeField;
        
        private string defaultLanguageCodeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("LocalizationItem")]
        public LocalizationItem[] LocalizationItem {
            get {
                return this.localizationItemField;
            }
            set {
                this.localizationItemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LanguageCode {
            get {
                return this.languageCodeField;
            }
            set {
                this.languageCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string DefaultLanguageCode {
            get {
                return this.defaultLanguageCodeField;
            }
            set {
                this.defaultLanguageCodeField = value;
            }
        }

        //--custom--

        [System.Xml.Serialization.XmlIgnore()]
        public System.Collections.Generic.Dictionary<string, string> DictLocalization { get; set; }

        public void BuildDictLocalization()
        {
            if (this.LocalizationItem == null || this.LocalizationItem.Length == 0)
            {
                return;
            }

            DictLocalization = new System.Collections.Generic.Dictionary<string, string>();

            foreach (var item in this.LocalizationItem)
            {
                if (!DictLocalization.ContainsKey(item.Key))
                {
                    DictLocalization.Add(item.Key, item.Value);
                }
            }

        }

        [System.Xml.Serialization.XmlIgnore()]
        public string CurrentLanguageCode { get; set; }
    }
}
