using System.Diagnostics;
using System.Xml.Serialization;

namespace QuaviLor.Dashboard.UserService.us.onlinehome.pelvaro
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.42")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.zalberio.com/DashboardPrefsService")]
public class DBComponentFile {
    
    private byte[] fileDataField;
    
    private string fileNameField;
    
    private string userNameField;
    
    private string folderField;

    [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
    public byte[] FileData {
        get {
            return this.fileDataField;
        }
        set {
            this.fileDataField = value;
        }
    }
    
    public string FileName {
        get {
            return this.fileNameField;
        }
        set {
            this.fileNameField = value;
        }
    }
    
    public string UserName {
        get {
            return this.userNameField;
        }
        set {
            this.userNameField = value;
        }
    }
    
    public string Folder {
        get {
            return this.folderField;
        }
        set {
            this.folderField = value;
        }
    }
}
}
