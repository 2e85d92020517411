using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
public class builds {
    
    private buildsBuild[] buildField;
    
    private string countField;
    
    private string hrefField;
    
    [System.Xml.Serialization.XmlElementAttribute("build", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public buildsBuild[] build {
        get {
            return this.buildField;
        }
        set {
            this.buildField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string count {
        get {
            return this.countField;
        }
        set {
            this.countField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string href {
        get {
            return this.hrefField;
        }
        set {
            this.hrefField = value;
        }
    }
}
