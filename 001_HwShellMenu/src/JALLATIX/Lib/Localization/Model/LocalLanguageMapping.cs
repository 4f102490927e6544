namespace JALLATIX.Lib.Localization.Model
{
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Collections.Generic;

    /// <remarks/>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="JALLATIX.Lib.Localization.LocalLanguageMappingSettings")]
    [XmlRootAttribute("LocalLanguageMappingSettings", Namespace="JALLATIX.Lib.Localization.LocalLanguageMappingSettings", IsNullable=false)]
    public class LocalLanguageMappingList : IDisposable
    {

        private LanguageMappingItem[] mappingItemField;
        [XmlIgnore]
        public Dictionary<String, String> DictLanguageMapping { get; set; }

        public void Dispose()
        {
        }

        public void BuildMappingDict()
        {
            if (MappingItem == null || MappingItem.Length == 0)
            {
                return;
            }

            if (DictLanguageMapping == null)
            {
                DictLanguageMapping = new Dictionary<String, String>();
            }

            foreach (var mapping in MappingItem)
            {
                if (!DictLanguageMapping.ContainsKey(mapping.SystemLanguageCode))
                {
                    DictLanguageMapping.Add(mapping.SystemLanguageCode, mapping.TargetLanguageCode);
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MappingItem")]
        public LanguageMappingItem[] MappingItem
        {
            get
            {
                return this.mappingItemField;
            }
            set
            {
                this.mappingItemField = value;
            }
        }
    }

    /// <remarks/>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlType(Namespace="JALLATIX.Lib.Localization.LocalLanguageMappingSettings")]
    public class LanguageMappingItem
    {

        private string systemLanguageCodeField;

        private string targetLanguageCodeField;

        /// <remarks/>
        [XmlAttribute()]
        public string SystemLanguageCode
        {
            get
            {
                return this.systemLanguageCodeField;
            }
            set
            {
                this.systemLanguageCodeField = value;
            }
        }

        /// <remarks/>
        [XmlAttribute()]
        public string TargetLanguageCode
        {
            get
            {
                return this.targetLanguageCodeField;
            }
            set
            {
                this.targetLanguageCodeField = value;
            }
        }
    }
}
