/*
 * A string-to-string dictionary serialized under the JSON name "md5List", built from a JQDataInfo
 * by explicit cast.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using IXTATIX.Client.Common;
using Newtonsoft.Json;

namespace IXTATIX.Client.Entity
{
    public class MsgToken
    {
        [JsonProperty("md5List")]
        public Dictionary<string, string> MD5List { get; set; }

        /// <summary>
        /// The cast takes the md5Sign dictionary reference as is, so both objects then share one
        /// dictionary.
        /// </summary>
        public static explicit operator MsgToken(JQDataInfo info)
        {
            return new MsgToken()
            {
                MD5List = info.md5Sign,
            };
        }

    }
}
