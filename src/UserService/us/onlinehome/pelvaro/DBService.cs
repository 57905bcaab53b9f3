#pragma warning disable 1591

namespace QuaviLor.Dashboard.UserService.us.onlinehome.pelvaro {
    using System;
    using System.Configuration;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Proxy of the preferences web service. Its address is the PrefsServiceUrl setting of
    /// dashboard.exe.config, or else the service beside the sign-up page.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DBServiceSoap", Namespace="http://prefs.example/DashboardPrefsService")]
    public class DBService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public DBService() {
            // AppSettings returns null when the key is absent, so only then is the built-in
            // address used; an empty value is kept as it is.
            string urlSetting = ConfigurationManager.AppSettings["PrefsServiceUrl"];
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://www.prefs-service.example/DashboardPrefsService/DBService.asmx";
            }
        }
        
        /// <summary>
        /// The action and namespaces here must match the service's, or the server cannot dispatch
        /// the request.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://prefs.example/DashboardPrefsService/AddUser", RequestNamespace="http://prefs.example/DashboardPrefsService", ResponseNamespace="http://prefs.example/DashboardPrefsService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnValue AddUser(string UserName, string Password) {
            // The name must equal this method's name, because Invoke finds the method's SOAP
            // attributes by it, and the array follows the parameter order.
            object[] results = this.Invoke("AddUser", new object[] {
                        UserName,
                        Password});
            return ((ReturnValue)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://prefs.example/DashboardPrefsService/AttemptUserLogin", RequestNamespace="http://prefs.example/DashboardPrefsService", ResponseNamespace="http://prefs.example/DashboardPrefsService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnValue AttemptUserLogin(string UserName, string Password) {
            object[] results = this.Invoke("AttemptUserLogin", new object[] {
                        UserName,
                        Password});
            return ((ReturnValue)(results[0]));
        }
        
        /// <summary>
        /// PrefsFile travels as a base64 text element, and the component arrays are serialized as
        /// lists of XML elements.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://prefs.example/DashboardPrefsService/SaveUserData", RequestNamespace="http://prefs.example/DashboardPrefsService", ResponseNamespace="http://prefs.example/DashboardPrefsService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnValue SaveUserData(string UserName, string Password, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] PrefsFile, DBComponent[] Components, DBComponentFile[] CustomFiles) {
            object[] results = this.Invoke("SaveUserData", new object[] {
                        UserName,
                        Password,
                        PrefsFile,
                        Components,
                        CustomFiles});
            return ((ReturnValue)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://prefs.example/DashboardPrefsService/GetUserData", RequestNamespace="http://prefs.example/DashboardPrefsService", ResponseNamespace="http://prefs.example/DashboardPrefsService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnValue GetUserData(string UserName, string Password, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] out byte[] PrefsFile, out DBComponent[] Components, out DBComponentFile[] CustomFiles) {
            // Only the two inputs are sent; the out values come back in the response.
            object[] results = this.Invoke("GetUserData", new object[] {
                        UserName,
                        Password});
            // Results come back in order: index 0 is the return value and 1 to 3 are the out
            // parameters in declaration order, so these indexes must follow any change to the
            // signature.
            PrefsFile = ((byte[])(results[1]));
            Components = ((DBComponent[])(results[2]));
            CustomFiles = ((DBComponentFile[])(results[3]));
            return ((ReturnValue)(results[0]));
        }
    }
    
    public class AddUserCompletedEventArgs : EventArgs {
    }
    
    public class RemoveUserCompletedEventArgs : EventArgs {
    }
    
    public class ChangeUserPasswordCompletedEventArgs : EventArgs {
    }
    
    public class AttemptUserLoginCompletedEventArgs : EventArgs {
    }
    
    public class SaveUserDataCompletedEventArgs : EventArgs {
    }
    
    public class GetUserDataCompletedEventArgs : EventArgs {
    }
    
    public class GetBlankComponentCompletedEventArgs : EventArgs {
    }
    
    public class GetAvailableFilesCompletedEventArgs : EventArgs {
    }
}

#pragma warning restore 1591
