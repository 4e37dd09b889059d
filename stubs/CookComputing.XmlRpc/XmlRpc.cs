// Stand-in for the CookComputing.XmlRpc library (XML-RPC.NET).
// It was written because that library is not served on NuGet.
// It holds only the members the project calls: the XmlRpcUrl and XmlRpcMethod
// attributes, the IXmlRpcProxy interface, XmlRpcProxyGen.Create<T>() and the
// exception thrown for a fault response. The proxy sends real XML-RPC calls
// over HTTP and maps the responses onto the method's return type.

using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Xml;

namespace CookComputing.XmlRpc
{
    [AttributeUsage(AttributeTargets.Interface)]
    public class XmlRpcUrlAttribute : Attribute
    {
        public XmlRpcUrlAttribute(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        public XmlRpcMethodAttribute(string method)
        {
            Method = method;
        }

        public string Method { get; private set; }
    }

    /// <summary>
    /// This interface carries only Url here; in XML-RPC.NET, IXmlRpcProxy also exposes call
    /// settings such as Timeout, Credentials and UserAgent.
    /// </summary>
    public interface IXmlRpcProxy
    {
        string Url { get; set; }
    }

    [Serializable]
    public class XmlRpcFaultException : Exception
    {
        public XmlRpcFaultException(int faultCode, string faultString)
            : base("Server returned a fault exception: [" + faultCode + "] " + faultString)
        {
            FaultCode = faultCode;
            FaultString = faultString;
        }

        public int FaultCode { get; private set; }

        public string FaultString { get; private set; }
    }

    public static class XmlRpcProxyGen
    {
        /// <summary>
        /// This builds a RealProxy over the interface, so GetType() on the result reports T itself;
        /// XML-RPC.NET instead emits a proxy class derived from XmlRpcClientProtocol.
        /// </summary>
        public static T Create<T>()
        {
            return (T)new XmlRpcRealProxy(typeof(T)).GetTransparentProxy();
        }
    }

    internal class XmlRpcRealProxy : RealProxy
    {
        private const string DateFormat = "yyyyMMdd'T'HH:mm:ss";
        private static readonly string[] DateFormats = { "yyyyMMdd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss" };

        private readonly Type proxyType;
        private string url;

        public XmlRpcRealProxy(Type type)
            : base(type)
        {
            proxyType = type;
            XmlRpcUrlAttribute attr = (XmlRpcUrlAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRpcUrlAttribute));
            if (attr != null)
            {
                url = attr.Uri;
            }
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            MethodInfo method = (MethodInfo)call.MethodBase;
            try
            {
                object result = InvokeLocal(method, call.Args);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        private object InvokeLocal(MethodInfo method, object[] args)
        {
            if (method.DeclaringType == typeof(IXmlRpcProxy))
            {
                if (method.Name == "get_Url")
                {
                    return url;
                }
                url = (string)args[0];
                return null;
            }
            if (method.DeclaringType == typeof(object))
            {
                switch (method.Name)
                {
                    case "GetType":
                        return proxyType;
                    case "ToString":
                        return proxyType.FullName;
                    case "Equals":
                        return ReferenceEquals(GetTransparentProxy(), args[0]);
                    case "GetHashCode":
                        return RuntimeHelpers.GetHashCode(this);
                }
                throw new NotSupportedException(method.Name);
            }
            XmlRpcMethodAttribute attr = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));
            string methodName = attr != null ? attr.Method : method.Name;
            byte[] request = BuildRequest(methodName, args);
            XmlDocument response = Post(request);
            return ParseResponse(response, method.ReturnType);
        }

        private XmlDocument Post(byte[] body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.ContentLength = body.Length;
            // Its own connections: downloads from the same host must not hold up a call.
            request.ConnectionGroupName = "XmlRpc";
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                return doc;
            }
        }

        private static byte[] BuildRequest(string methodName, object[] args)
        {
            MemoryStream buffer = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(buffer, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("methodCall");
                writer.WriteElementString("methodName", methodName);
                writer.WriteStartElement("params");
                foreach (object arg in args)
                {
                    writer.WriteStartElement("param");
                    WriteValue(writer, arg);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return buffer.ToArray();
        }

        private static void WriteValue(XmlWriter writer, object value)
        {
            writer.WriteStartElement("value");
            if (value == null || value is string)
            {
                // A null argument goes out as an empty string here; XML-RPC.NET rejects a null
                // parameter with XmlRpcNullParameterException.
                writer.WriteElementString("string", (string)value ?? "");
            }
            else if (value is int)
            {
                writer.WriteElementString("i4", ((int)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is bool)
            {
                writer.WriteElementString("boolean", (bool)value ? "1" : "0");
            }
            else if (value is double)
            {
                writer.WriteElementString("double", ((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is DateTime)
            {
                writer.WriteElementString("dateTime.iso8601", ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture));
            }
            else if (value is byte[])
            {
                writer.WriteElementString("base64", Convert.ToBase64String((byte[])value));
            }
            else if (value is Array)
            {
                writer.WriteStartElement("array");
                writer.WriteStartElement("data");
                foreach (object item in (Array)value)
                {
                    WriteValue(writer, item);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            else if (value.GetType().IsValueType && !value.GetType().IsPrimitive && !value.GetType().IsEnum)
            {
                writer.WriteStartElement("struct");
                foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    writer.WriteStartElement("member");
                    writer.WriteElementString("name", field.Name);
                    WriteValue(writer, field.GetValue(value));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            else
            {
                throw new NotSupportedException("XML-RPC cannot send a value of type " + value.GetType().FullName);
            }
            writer.WriteEndElement();
        }

        private static object ParseResponse(XmlDocument doc, Type returnType)
        {
            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != "methodResponse")
            {
                throw new XmlException("Response is not an XML-RPC methodResponse");
            }
            XmlElement faultValue = (XmlElement)root.SelectSingleNode("fault/value");
            if (faultValue != null)
            {
                int code = 0;
                string text = "";
                XmlElement faultStruct = FirstChildElement(faultValue);
                if (faultStruct != null && faultStruct.Name == "struct")
                {
                    foreach (XmlElement member in faultStruct.SelectNodes("member"))
                    {
                        string name = member.SelectSingleNode("name").InnerText;
                        XmlElement memberValue = (XmlElement)member.SelectSingleNode("value");
                        if (name == "faultCode")
                        {
                            code = (int)ReadValue(memberValue, typeof(int));
                        }
                        else if (name == "faultString")
                        {
                            text = (string)ReadValue(memberValue, typeof(string));
                        }
                    }
                }
                throw new XmlRpcFaultException(code, text);
            }
            XmlElement value = (XmlElement)root.SelectSingleNode("params/param/value");
            if (returnType == typeof(void))
            {
                return null;
            }
            if (value == null)
            {
                throw new XmlException("XML-RPC response holds no return value");
            }
            return ReadValue(value, returnType);
        }

        private static XmlElement FirstChildElement(XmlElement parent)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement)
                {
                    return (XmlElement)node;
                }
            }
            return null;
        }

        private static object ReadValue(XmlElement value, Type type)
        {
            XmlElement typed = FirstChildElement(value);
            string kind = typed != null ? typed.Name : "string";
            string text = typed != null ? typed.InnerText : value.InnerText;

            if (type.IsArray && type != typeof(byte[]))
            {
                if (kind != "array")
                {
                    throw new XmlException("Expected an XML-RPC array, got " + kind);
                }
                XmlNodeList items = typed.SelectNodes("data/value");
                Type elementType = type.GetElementType();
                Array result = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    result.SetValue(ReadValue((XmlElement)items[i], elementType), i);
                }
                return result;
            }
            if (kind == "struct")
            {
                // An incoming struct can fill only a value type here; XML-RPC.NET can also fill a
                // class or an XmlRpcStruct.
                if (!type.IsValueType || type.IsPrimitive)
                {
                    throw new XmlException("Got an XML-RPC struct where " + type.FullName + " was expected");
                }
                object result = Activator.CreateInstance(type);
                foreach (XmlElement member in typed.SelectNodes("member"))
                {
                    string name = member.SelectSingleNode("name").InnerText;
                    FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
                    if (field != null)
                    {
                        field.SetValue(result, ReadValue((XmlElement)member.SelectSingleNode("value"), field.FieldType));
                    }
                }
                return result;
            }
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(int))
            {
                return int.Parse(text.Trim(), CultureInfo.InvariantCulture);
            }
            if (type == typeof(bool))
            {
                string b = text.Trim();
                return b == "1" || string.Equals(b, "true", StringComparison.OrdinalIgnoreCase);
            }
            if (type == typeof(double))
            {
                return double.Parse(text.Trim(), CultureInfo.InvariantCulture);
            }
            if (type == typeof(DateTime))
            {
                return DateTime.ParseExact(text.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            if (type == typeof(byte[]))
            {
                return Convert.FromBase64String(text.Trim());
            }
            throw new XmlException("Cannot map XML-RPC " + kind + " onto " + type.FullName);
        }
    }
}
