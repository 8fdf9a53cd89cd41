/*
 * Sends a feedback message to the feedback service and reports whether the server accepted it. A
 * JSON payload with the client folder, area code, type, log name, Base64 log text and versions is
 * encoded by EncodeCBCstr with DES_YZM_Key and posted as the datastr field next to plain fields.
 * Success requires the reply's msg to equal "INI" encoded the same way, ignoring case. Any
 * exception is logged and returns false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using IXTATIX.Client.Sign;
using IXTATIX.Client.Log;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows;
using System.Web.UI.WebControls;
using Aliyun.OpenServices.OpenStorageService;
using System.Net.NetworkInformation;


namespace IXTATIX.Client.Common
{
    public partial class BusinessDataBiz
    {
        internal static bool SaveSuggestPost(ConfigEntity configEntity, string message, string logName, string logText, string typeid)
        {
            try
            {
                string cypherStr = "";
                // A failure while building or encoding the payload only blanks datastr, so the
                // request is still sent with the message text.
                try
                {
                    // Inside the payload skssqq is always empty; the outer form field takes
                    // configEntity.Skssqq instead.
                    cypherStr = JsonConvert.SerializeObject(new Dictionary<string, string> {
                        {"currentFolder",configEntity.CurrentFolder},
                        {"qxdm",configEntity.Qxdm},
                        {"skssqq",""},
                        {"typeid",typeid},
                        {"logName",logName},
                        {"logText",logText.EncodeBase64()},
                        {"sysVersion","5.0"},
                        {"version",configEntity.Version},
                    });

                    cypherStr = cypherStr.EncodeCBCstr(TOAD_FrameworkInfomation.DES_YZM_Key);
                    cypherStr = cypherStr.Replace("REPLACE_FROM_1", "REPLACE_TO_1");
                    cypherStr = cypherStr.Replace("REPLACE_FROM_2", "REPLACE_TO_2");
                }
                catch (Exception ex)
                {
                    Logger.Writer.Error(ex.ToString());
                    cypherStr = "";
                }
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("datastr", cypherStr);
                parameters.Add("currentFolder", configEntity.CurrentFolder);
                parameters.Add("skssqq", configEntity.Skssqq);
                parameters.Add("text", message);
                // Values are sent without URL encoding, so datastr reaches the server exactly as
                // produced above; the timeout is 180000 ms, that is three minutes.
                HttpWebResponse response = HttpHelpers.CreatePostHttpResponseNoUrlEncode(TOAD_FrameworkInfomation.SaveFeedBackUrl, parameters, 180000, null, null, Encoding.UTF8);
                try
                {
                    var jsonObj = JObject.Parse(HttpHelpers.GetResponseString(response, Encoding.UTF8));
                    // A reply without msg throws here, and the outer catch turns that into false.
                    if (jsonObj["msg"].ToString().ToUpper() == "INI".EncodeCBCstr(TOAD_FrameworkInfomation.DES_YZM_Key).ToUpper())
                    {
                        return true;
                    }
                }
                finally
                {
                    // Runs whether parsing succeeds or throws, so the response is released before
                    // either return.
                    if (response != null)
                        response.Dispose();
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return false;
            }
        }
        public BusinessDataBiz()
        {
        }
    }
}
