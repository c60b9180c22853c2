/*
 * Converts OPI transaction requests and responses between XML text and objects using
 * XmlSerializer. Each of the four public methods delegates to one generic helper that either reads
 * or writes. Parsing null or empty text returns null instead of throwing, while serializing a null
 * object throws ArgumentException. Malformed XML surfaces as the serializer's own exception.
 */
using OPIBridge.Model.OPI;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace OPIBridge.OPI.Util
{
    public class MsgParser
    {
        public TransactionRequest StringToTransactionRequest(string v)
        {
            return DeserializeXML<TransactionRequest>(v);
        }

        public string TransactionRequestToString(TransactionRequest v)
        {
            return SerializeXML<TransactionRequest>(v);
        }

        public TransactionResponse StringToTransactionResponse(string v)
        {
            return DeserializeXML<TransactionResponse>(v);
        }

        public string TransactionResponseToString(TransactionResponse v)
        {
            return SerializeXML<TransactionResponse>(v);
        }

        private static T DeserializeXML<T>(string v)
        {
            T result = default(T);
            if (string.IsNullOrEmpty(v))
            {
                return default(T);
            }
            try
            {
                var serializer = new XmlSerializer(typeof(T));

                result = (T)serializer.Deserialize(new StringReader(v));
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        private static string SerializeXML<T>(T o)
        {
            if (o == null)
            {
                throw new ArgumentException("param cannot be null", "o");
            }

            try
            {
                using (StringWriter sw = new StringWriter())
                {
                    // The output is a single unindented line with no leading <?xml ...?>
                    // declaration, so the whole message can be sent as one string.
                    XmlWriterSettings setting = new XmlWriterSettings
                    {
                        Indent = false,
                        NewLineHandling = NewLineHandling.None,
                        OmitXmlDeclaration = true,
                    };

                    // Skip writing out the namespace attributes set by default
                    var ns = new XmlSerializerNamespaces();
                    // Mapping the empty prefix to the empty namespace stops the serializer from
                    // adding its default xsi and xsd namespace declarations to the root element.
                    ns.Add("", "");

                    using (XmlWriter writer = XmlWriter.Create(sw, setting))
                    {
                        var serializer = new XmlSerializer(typeof(T));
                        serializer.Serialize(writer, o, ns);

                        return sw.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
