using System.Diagnostics;
using System.Xml.Serialization;

namespace QuaviLor.Dashboard.UserService.us.onlinehome.pelvaro
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.zalberio.com/DashboardPrefsService")]
public class DBComponent {
    
    private string userNameField;
    
    private string componentNameField;
    
    private string prefsFileNameField;
    
    private byte[] componentDataField;

    private byte[] prefsDataField;

    public string UserName {
        get {
            return this.userNameField;
        }
        set {
            this.userNameField = value;
        }
    }
    
    public string ComponentName {
        get {
            return this.componentNameField;
        }
        set {
            this.componentNameField = value;
        }
    }
    
    public string PrefsFileName {
        get {
            return this.prefsFileNameField;
        }
        set {
            this.prefsFileNameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] ComponentData {
        get {
            return this.componentDataField;
        }
        set {
            this.componentDataField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] PrefsData {
        get {
            return this.prefsDataField;
        }
        set {
            this.prefsDataField = value;
        }
    }
}
}
