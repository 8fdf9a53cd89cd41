/*
 * Flattens a request object into a dictionary of form parameters by reflection. Each public
 * field's value is fetched through a matching Get method and converted according to the field's
 * type. Nullable primitives pass through unchanged, dates become strings through DateUtil, byte
 * arrays become Base64, and any other type is written as a JSON string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using System.Threading;
using com.ixvonex.openapi.client.entity;
using com.ixvonex.openapi.client.util;

namespace com.ixvonex.openapi.client.serialize
{
    public class Param2RequestSerializer : Serializer {
        public string supportedContentType() {
            return Constants.CONTENT_TYPE_FORM;
        }

        public Dictionary<string, Object> serialize(Object serializer){
            return fieldsToJson(serializer);
        }

        private Dictionary<string, Object> fieldsToJson(Object obj)  {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            if (obj == null) {
                // A null object gives an empty dictionary, not null.
                return dict;
            }
            Type clz = obj.GetType();
            IEnumerable<System.Reflection.FieldInfo> fields = clz.GetFields();
            TextInfo myTI =  Thread.CurrentThread.CurrentCulture.TextInfo;
            
            foreach (System.Reflection.FieldInfo field in fields) {
                Type ft = field.FieldType;
                String fieldName = field.Name;
                String pfn = fieldName.Substring(0, 1);
                // Only the first letter is upper-cased, with the invariant culture, so the getter for
                // field "apiId" must be named "GetApiId" whatever the thread's culture.
                String cfn = pfn.ToUpper(CultureInfo.InvariantCulture) + fieldName.Substring(1);
                // The field whose capitalized name equals Field_getIsEndpointpublic is never sent.
                if (!Constants.Field_getIsEndpointpublic.Equals(cfn)) {
                	System.Reflection.MethodInfo getMethod = clz.GetMethod("Get"+ cfn);
                    Object getMethodValue = getMethod.Invoke(obj, null);
                        // A null getter result leaves the key out altogether, so absent values are
                        // not sent as empty strings.
                        if (getMethodValue != null) {
                            Object value = null;
                            
                            // A field declared as object also passes this test, because object is
                            // assignable from any Nullable, so its value is passed through
                            // unconverted.
                            if (ft.IsAssignableFrom(typeof(System.Nullable<bool>))
                                  || ft.IsAssignableFrom(typeof(System.Nullable<byte>))
                                  || ft.IsAssignableFrom(typeof(System.Nullable<char>))
                                  || ft.IsAssignableFrom(typeof(System.Nullable<double>))
                                  || ft.IsAssignableFrom(typeof(System.Nullable<float>))
                                  || ft.IsAssignableFrom(typeof(System.Nullable<int>))
                                  || ft.IsAssignableFrom(typeof(System.Nullable<long>))
                                  ) {
                                value = getMethodValue;
                            } else if (ft.IsAssignableFrom(typeof(string))) {
                                // A string field whose getter returns a DateTime is formatted with
                                // formatForOcean; any other value is kept as returned.
                                if(getMethodValue.GetType().IsAssignableFrom(typeof(DateTime))){
                                	DateTime dt = (DateTime)getMethodValue;
                                	value = DateUtil.formatForOcean(dt);
                                }else{
                                	value = getMethodValue;
                                }
                            } else if (ft.IsAssignableFrom(typeof(System.Nullable<DateTime>))) {
                                // Nullable<DateTime> fields use DateUtil.format, a different
                                // formatter from the one used in the string-field case above.
                                DateTime dt = (DateTime)getMethodValue;
                                value = DateUtil.format(dt);
                            }
                            else if(ft.IsAssignableFrom(typeof(byte[])) || ft.IsAssignableFrom(typeof(byte[])))
                            {
                                // For example, the bytes 1, 2, 3 become the parameter value
                                // "AQID".
                                value = Convert.ToBase64String((byte[])getMethodValue);
                            }
                             else {
                                // The value is serialized against the declared field type, so the
                                // JSON follows that type's contract; the bytes are then read back
                                // from the start of the stream as UTF-8 text.
                                DataContractJsonSerializer ser = new DataContractJsonSerializer(ft);
                                MemoryStream dms = new MemoryStream();
                                ser.WriteObject(dms, getMethodValue);
                                byte[] jsonBytes = new byte[dms.Length];
                                dms.Position = 0;
                                dms.Read(jsonBytes, 0, (int)dms.Length);
                                value = Encoding.UTF8.GetString(jsonBytes);
                            }
                            // The key is the field name as declared, e.g. apiId, not the
                            // capitalized getter name.
                            dict.Add(fieldName, value);

                        }
                }
            }
            return dict;
        }
    }
}
