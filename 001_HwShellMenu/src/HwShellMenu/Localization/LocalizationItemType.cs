namespace HwShellMenu.Localization {

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "HwShellMenu.Localization.LanguageSource")]
    public enum LocalizationItemType {

        /// <remarks/>
        String,
    }
}
