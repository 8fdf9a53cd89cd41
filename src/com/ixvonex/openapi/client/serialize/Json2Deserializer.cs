/*
 * Turns JSON response bodies into objects with DataContractJsonSerializer. deSerialize reads a
 * success body into the requested type and wraps it in a ResponseWrapper. buildException reads an
 * error body into an OceanException that carries its code and message.
 */
using System;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using com.ixvonex.openapi.client.entity;
using com.ixvonex.openapi.client.exception;
using com.ixvonex.openapi.client.policy;

namespace com.ixvonex.openapi.client.serialize
{
    public class Json2Deserializer : DeSerializer
    {
        public string supportedContentType()
        {
            return Constants.CONTENT_TYPE_JSON;
        }

        /// <summary>
        /// return deSerializered object
        /// </summary>
        public ResponseWrapper deSerialize(Stream istream, System.Type resultType, string charSet) {
            StreamReader reader = null;
            String str = null;
            reader = new StreamReader(istream, Encoding.UTF8);
            // The whole body is read into a string as UTF-8 and re-encoded into a MemoryStream, so
            // the parser works on a buffered copy rather than the incoming stream.
            str = reader.ReadToEnd();
            MemoryStream dms = new MemoryStream(Encoding.UTF8.GetBytes(str));
            object obj = null;
            try {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(resultType);
                obj = ser.ReadObject(dms);
            } finally {
                if(dms != null) dms.Dispose();
            }

            ResponseWrapper rw = new ResponseWrapper();
            // Result holds whatever ReadObject built; a parse failure throws out of this method
            // instead of returning a wrapper.
            rw.Result = obj;
            return rw;
        }

        /// <summary>
        /// return unchecked exception
        /// </summary>
        public System.Exception buildException(Stream istream, int statusCode, string charSet) {
            String errCode = null;
            String errMsg = null;
            // A seekable stream is rewound to the start; an HTTP error stream is read as it comes.
            if (istream.CanSeek) istream.Position = 0;
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ErrorExceptionDesc));
            ErrorExceptionDesc ee = (ErrorExceptionDesc)ser.ReadObject(istream);
            errCode = ee.getError_code();
            errMsg = ee.getError_message();
            OceanException ex = new OceanException(errMsg);
            ex.setError_code(errCode);
            ex.setError_message(errMsg);
            // The exception is returned, not thrown; the caller decides whether to throw it.
            return ex;
        }
    }
}
