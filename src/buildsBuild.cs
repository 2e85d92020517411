using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
public class buildsBuild {
    
    private string idField;
    
    private string buildTypeIdField;
    
    private string numberField;
    
    private string statusField;
    
    private string stateField;
    
    private string hrefField;
    
    private string webUrlField;
    
    private string personalField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string id {
        get {
            return this.idField;
        }
        set {
            this.idField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string buildTypeId {
        get {
            return this.buildTypeIdField;
        }
        set {
            this.buildTypeIdField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string number {
        get {
            return this.numberField;
        }
        set {
            this.numberField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string status {
        get {
            return this.statusField;
        }
        set {
            this.statusField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string state {
        get {
            return this.stateField;
        }
        set {
            this.stateField = value;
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
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string webUrl {
        get {
            return this.webUrlField;
        }
        set {
            this.webUrlField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string personal {
        get {
            return this.personalField;
        }
        set {
            this.personalField = value;
        }
    }
}
