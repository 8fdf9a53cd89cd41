/*
 * Maps a gateway error body onto private fields via DataContract serialization and exposes them
 * through getter methods.
 */
using System.Runtime.Serialization;

namespace com.ixvonex.openapi.client.entity
{
    /// <summary>
    /// 网关错误响应体 {"error_code":"...","error_message":"..."}
    /// </summary>
    [DataContract]
    public class ErrorExceptionDesc
    {
        /// <summary>
        /// DataMember on private fields lets DataContractSerializer fill them; a key missing from
        /// the JSON leaves the field null.
        /// </summary>
        [DataMember(Name = "error_code")]
        private string error_code;

        [DataMember(Name = "error_message")]
        private string error_message;

        public string getError_code()
        {
            return error_code;
        }

        public string getError_message()
        {
            return error_message;
        }
    }
}
