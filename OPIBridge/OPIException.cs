/*
 * An exception that carries an OPI response code and its code and text strings, so a caller can
 * report the OPI result behind a failure. It can be built from a response code object (with or
 * without a message), from raw code and text, or by copying another OPIException.
 */
using OPIBridge.Model.OPI;
using System;

namespace OPIBridge
{
    public class OPIException : Exception
    {
        public OPIException()
        {
            // empty
        }

        public OPIException(OPIException other)
            : base(other.Message, other.InnerException)
        {
            ResponseCode = other.ResponseCode;
            Code = other.ResponseCode.Code;
            Text = other.ResponseCode.Text;            
        }

        /// <summary>
        /// This form leaves ResponseCode null and sets only the Code and Text strings.
        /// </summary>
        public OPIException(string code, string text)
        {
            Code = code;
            Text = text;
        }

        public OPIException(ResponseCode responseCode)
        {
            ResponseCode = responseCode;
            Code = responseCode.Code;
            Text = responseCode.Text;
        }

        public OPIException(ResponseCode responseCode, string message)
            : base(message)
        {
            ResponseCode = responseCode;
            Code = responseCode.Code;
            Text = responseCode.Text;
        }

        public ResponseCode ResponseCode { get; private set; }
        public string Text { get; private set; } = string.Empty;
        public string Code { get; private set; } = string.Empty;
    }
}
