// Stand-in for the preferences web service that DBService calls: a small SOAP server on
// 127.0.0.1 (port as argument). Users are kept with the MD5 hash they sign up with; what
// SaveUserData stores (at most 1 MB) GetUserData gives back. It lives as long as the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace PrefsService
{
    public static class Server
    {
        const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string Service = "http://prefs.example/DashboardPrefsService";
        const int MaxData = 1024 * 1024;
        static Dictionary<string, string> users = new Dictionary<string, string>();
        static Dictionary<string, XmlElement[]> data = new Dictionary<string, XmlElement[]>();

        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Preferences service stand-in on 127.0.0.1:" + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlElement call = (XmlElement)request.GetElementsByTagName("Body", Soap)[0].FirstChild;
                XmlDocument response = new XmlDocument();
                response.LoadXml("<soap:Envelope xmlns:soap=\"" + Soap + "\"><soap:Body/></soap:Envelope>");
                XmlElement answer = response.CreateElement(call.LocalName + "Response", Service);
                response.DocumentElement.FirstChild.AppendChild(answer);
                XmlElement result = response.CreateElement(call.LocalName + "Result", Service);
                answer.AppendChild(result);
                result.InnerText = Answer(call, answer);

                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.KeepAlive = false;
                byte[] body = Encoding.UTF8.GetBytes(response.OuterXml);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static string Value(XmlElement call, string name)
        {
            XmlNodeList nodes = call.GetElementsByTagName(name, Service);
            return nodes.Count == 0 ? "" : nodes[0].InnerText;
        }

        static string Hash(string password)
        {
            return Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(password)));
        }

        /// <summary>
        /// Does the call and returns its ReturnValue; GetUserData also appends its out values.
        /// </summary>
        static string Answer(XmlElement call, XmlElement answer)
        {
            string user = Value(call, "UserName");
            string password = Value(call, "Password");
            if (call.LocalName == "AddUser")
            {
                if (users.ContainsKey(user))
                    return "UserAlreadyExists";
                users[user] = password;
                return "Success";
            }
            if (!users.ContainsKey(user))
                return "UserDoesNotExist";
            if (users[user] != (call.LocalName == "AttemptUserLogin" ? Hash(password) : password))
                return "IncorrectPassword";

            if (call.LocalName == "SaveUserData")
            {
                long size = 0;
                foreach (XmlNode node in call.SelectNodes("//*[local-name()='PrefsFile' or local-name()='PrefsData' or local-name()='FileData']"))
                    size += Convert.FromBase64String(node.InnerText).Length;
                if (size > MaxData)
                    return "TooMuchData";
                XmlDocument store = new XmlDocument();
                List<XmlElement> parts = new List<XmlElement>();
                foreach (string name in new string[] { "PrefsFile", "Components", "CustomFiles" })
                    foreach (XmlNode node in call.GetElementsByTagName(name, Service))
                        parts.Add((XmlElement)store.ImportNode(node, true));
                data[user] = parts.ToArray();
            }
            else if (call.LocalName == "GetUserData")
            {
                XmlElement[] parts;
                if (data.TryGetValue(user, out parts))
                    foreach (XmlElement part in parts)
                        answer.AppendChild(answer.OwnerDocument.ImportNode(part, true));
                else
                    foreach (string name in new string[] { "PrefsFile", "Components", "CustomFiles" })
                        answer.AppendChild(answer.OwnerDocument.CreateElement(name, Service));
            }
            return "Success";
        }
    }
}
