/*
 * Static helpers for the client: MD5 hashing, Base64 and Triple DES encoding, XML packet building,
 * configuration file updates, and local machine and network queries. The class keeps no state, so
 * members can be called in any order and from any thread. Most methods catch their own exceptions,
 * log them through Logger.Writer and return a fallback value such as null, false or an empty
 * string, so callers must check results rather than rely on exceptions. A few chain together:
 * GBToUnicode finishes by calling UnicodeToutf8, SetComputerInfo prefers the result of
 * GetOnLineIP, and the CBC string helpers forward to ExtendLogic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Xml;
using System.Net;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Microsoft.Win32;

using IXTATIX.Client.Log;

using System.Windows.Controls;
using WinForms = System.Windows.Forms;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// Every member is static, so the class is used as a namespace of utility functions and is
    /// never instantiated for state.
    /// </summary>
    public class BizFunction
    {
        #region MD5算法 
        /// <summary>  
        /// MD5算法  
        /// </summary>  
        /// <param name="inputString">明文</param>  
        /// <returns>密文</returns>  
        public static string StringToMD5Hash(string inputString, int itype = 0)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = null;
            byte[] encryptedBytes = null;
           
          
            // itype picks how text becomes bytes: 0 hashes the UTF-8 bytes, any other value hashes
            // the Encoding.Default bytes, so the same non-ASCII text can give different hashes
            // depending on itype.
            if (itype == 0)
            {
                md5 = new MD5CryptoServiceProvider();
                encryptedBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(inputString));  
            }
            else
            {
                md5 = new MD5CryptoServiceProvider();
                encryptedBytes = md5.ComputeHash(Encoding.Default.GetBytes(inputString));
            }


            // 拼接成32位数  
            StringBuilder sb = new StringBuilder();
            // Each of the 16 hash bytes becomes two lowercase hex digits, giving a 32 character
            // string; for example "abc" with itype 0 yields 900150983cd24fb0d6963f7d28e17f72.
            for (int i = 0; i < encryptedBytes.Length; i++)
            {
                sb.AppendFormat("{0:x2}", encryptedBytes[i]);
            }
            return sb.ToString();
        }
         
        #endregion

        #region 获取本机Mac
        /// <summary>
        /// 获取本机Mac
        /// </summary>
        /// <returns></returns>
        public static string GetMacByNetworkInterface()
        {
            string mac = null;
            try
            {
                // The loop returns on its first pass, so the result is always the physical address
                // of the first interface the OS lists, formatted as bare hex digits with no
                // separators; with no interfaces at all the method falls through to the empty
                // string.
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                for (int i = 0; i < interfaces.Length; i++)
                {
                    mac = interfaces[i].GetPhysicalAddress().ToString();
                    return mac;
                }
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
            }
            return string.Empty;
        } 
        #endregion

        #region BASE64加密解密
        /// <summary>
        /// BASE64加密
        /// </summary>
        /// <param name="encode">Encoding.ASCII</param>
        /// <param name="source">需要加密的字符</param>
        /// <returns></returns> 
        public static string EncodeBase64(Encoding encode, string source)
        {
            string result = string.Empty;
            // GetBytes runs outside the try, so a null source throws to the caller instead of
            // reaching the fallback below.
            byte[] bytes = encode.GetBytes(source);
            try
            {
                result = Convert.ToBase64String(bytes);
            }
            catch (Exception e)
            {
                Logger.Writer.Error(e.ToString());
                // On failure the input text is returned unchanged, so callers cannot tell an
                // encoded result from an unencoded one by type alone.
                result = source;
            }
            return result;
        }
        /// <summary>
        /// Convenience overload that always encodes with UTF-8; it pairs with the one-argument
        /// DecodeBase64.
        /// </summary>
        public static string EncodeBase64(string source)
        {
            return EncodeBase64(Encoding.UTF8, source);
        }


        /// <summary>
        /// BASE64解密
        /// </summary>
        /// <param name="encode">Encoding.ASCII</param>
        /// <param name="result">需要解密的字符</param>
        /// <returns></returns> 
        public static string DecodeBase64(Encoding encode, string result)
        {
            string decode = "";
            // FromBase64String sits outside the try, so malformed Base64 throws a FormatException
            // to the caller; only a failure while turning bytes into text falls back to returning
            // the input.
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encode.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }
        public static string DecodeBase64(string result)
        {
            return DecodeBase64(Encoding.UTF8, result);
        }
        #endregion

        #region 测试IP

        /// <summary>
        /// 测试IP port
        /// </summary> 
        /// <param name="host">IP或主机名</param>
        /// <param name="port">默认80</param>
        /// <returns>主机存在返回ture，否则返回false</returns>
        private static bool pingIP(object host, int port)
        {
            try
            {
                bool result = false;
                IPAddress iP;
                try
                {
                    // A literal address is used directly; anything that fails to parse is treated
                    // as a host name and resolved by DNS, taking the first address returned.
                    iP = IPAddress.Parse(host.ToString());
                }
                catch 
                {
                    iP = Dns.GetHostEntry(host.ToString()).AddressList[0];
                }

                IPEndPoint ipepoint = new IPEndPoint(iP, port);
                
                

                TcpClient server = new TcpClient();
                try
                {
                    // Connect blocks until the TCP handshake succeeds or fails; success means
                    // something is listening on that port, and any connection error leaves result
                    // false.
                    server.Connect(ipepoint);
                    result = true;
                }
                catch
                {

                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                // A DNS lookup failure thrown from the inner catch also lands here, so an
                // unresolvable host yields false.
                return false;
            }
        } 
        #endregion
 
        /// <summary>
        /// 是否为完整的 JSON 对象或数组
        /// </summary>
        public static bool IsJson(string value)
        {
            try
            {
                // Only objects and arrays count as JSON here: a bare scalar such as 42 or "x"
                // parses to a JValue, not a JContainer, and returns false.
                return Newtonsoft.Json.Linq.JToken.Parse(value) is Newtonsoft.Json.Linq.JContainer;
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return false;
            }
        }

        #region 拼接Xml格式  

        /// <summary>
        /// 拼接Xml格式 
        /// </summary>
        /// <param name="dicList"></param>
        /// <returns></returns>
        public static string ConstructMsgPacket(Dictionary<string, string> dicList)
        {
            StringBuilder res = new StringBuilder();
            // A null or empty dictionary yields an empty string rather than an empty body element.
            if ((null != dicList) && (dicList.Count > 0))
            {
                res.Append("<body>");

                // Example: {"a":"x","b":"<body>y</body>"} becomes <body><a><![CDATA[x]]></a>
                // <b><body>y</body></b></body>, with one space between elements.
                foreach (KeyValuePair<string, string> pair in dicList)
                {
                    res.Append("<");
                    res.Append(pair.Key);       // PassData
                    res.Append(">");

                    // 纯文本值放入CDATA，已是CDATA或<body>的值原样放入
                    if (!(pair.Value.StartsWith("<![CDATA[")
                        || pair.Value.StartsWith("<body>")))
                    {
                        res.Append("<![CDATA[");
                    }

                    res.Append(pair.Value);

                    if (!(pair.Value.StartsWith("<![CDATA[")
                        || pair.Value.StartsWith("<body>")))
                    {
                        res.Append("]]>");
                    }

                    res.Append("</");
                    res.Append(pair.Key);
                    res.Append(">");
                    res.Append(" ");
                }

                // Every element is followed by a space, so dropping one character removes the
                // trailing separator; this is only reached when at least one pair was written.
                res.Length--;               // remove last ' ' character
                res.Append("</body>");
            }

            return res.ToString();
        } 
        #endregion

        #region 类型转换
        /// <summary>
        /// 布尔字符串转换
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string BoolToStr(string str)
        {
            // Case-insensitive: "true", "True" and "TRUE" give "1", while any other text,
            // including an empty string, gives "0"; a null string throws.
            if (str.ToUpper() == "TRUE")
            {
                return "1";
            }
            return "0";
        }

        /// <summary>
        /// 字符串转整数，空字符串返回0
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int ToInt(string str)
        {
            // Only the exact empty string maps to 0; null makes int.Parse throw
            // ArgumentNullException, and whitespace or non-numeric text throws FormatException.
            if (str == "")
            {
                return 0;
            }
            return int.Parse(str);
        }
        #endregion

        #region 双精度3DES加密

        public static byte[] Des3EncodeCBC(byte[] key, byte[] iv, byte[] data)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                // CBC with PKCS7 padding must match Des3DecodeCBC exactly; key must be 16 or 24
                // bytes and iv 8 bytes, or CreateEncryptor throws and the method returns null.
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.PKCS7;
                CryptoStream encStream = new CryptoStream(ms, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                encStream.Write(data, 0, data.Length);
                // FlushFinalBlock writes the last padded block; reading ms before this would lose
                // the tail of the ciphertext, so the order flush, ToArray, then close matters.
                encStream.FlushFinalBlock();
                byte[] result = ms.ToArray();
                encStream.Close();
                ms.Close();
                return result;
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                // Any failure, including a bad key size or a null argument, is logged and turned
                // into null, which callers must check before using the result.
                return null;
            }
        }

        #endregion
         

        #region 解码DES3型    

        public static byte[] Des3DecodeCBC(byte[] key, byte[] iv, byte[] data)
        {
            try
            {
                MemoryStream ms = new MemoryStream(data);
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.PKCS7;
                // Decryption happens as the stream is read; CopyTo pulls everything through and
                // strips the PKCS7 padding at the end.
                CryptoStream decStream = new CryptoStream(ms, des.CreateDecryptor(key, iv), CryptoStreamMode.Read);

                MemoryStream result = new MemoryStream();
                decStream.CopyTo(result);
                return result.ToArray();
            }
            catch (Exception ex)
            {
                // A wrong key or iv usually shows up here as a padding error, which is logged and
                // yields null via the return below.
                Logger.Writer.Error(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// 3DES-CBC 加密字符串为 Base64（同 ExtendLogic.EncodeCBCstr）
        /// </summary>
        public static string EncodeCBCstr(string data, string key)
        {
            // Forwards unchanged to ExtendLogic so both names give identical ciphertext for the
            // same data and key.
            return IXTATIX.Client.Sign.ExtendLogic.EncodeCBCstr(data, key);
        }

        /// <summary>
        /// 解密 EncodeCBCstr 的结果（同 ExtendLogic.DecodeCBCstr）
        /// </summary>
        public static string DecodeCBCstr(string data, string key)
        {
            return IXTATIX.Client.Sign.ExtendLogic.DecodeCBCstr(data, key);
        }

        #endregion 

        #region  加密解码字符串
 
        /// <summary> 
        /// DES 加密
        /// </summary> 
        /// <param name="originalValue">待加密字符串</param> 
        /// <param name="key">加密密钥</param> 
        /// <returns>加密后的字符串</returns> 
        public static string DESEncrypt(string originalValue, string key)
        {
            var tripleDes = new TripleDESCryptoServiceProvider();
            // The key is the UTF-8 bytes of the string, so it must encode to 16 or 24 bytes or
            // setting Key throws; this method has no catch, so such errors reach the caller.
            tripleDes.Key = Encoding.UTF8.GetBytes(key);
            // ECB uses no IV, so equal input and key always give equal output, which lets
            // DESDecrypst decrypt without knowing any IV.
            tripleDes.Mode = CipherMode.ECB;
            tripleDes.Padding = PaddingMode.PKCS7;
            var encryptor = tripleDes.CreateEncryptor();

            byte[] input = Encoding.UTF8.GetBytes(originalValue);
            MemoryStream output = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(input, 0, input.Length);
            cryptoStream.FlushFinalBlock();
            cryptoStream.Close();
            // The ciphertext is returned as Base64, which is the exact form DESDecrypst expects as
            // its data argument.
            return Convert.ToBase64String(output.ToArray());
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string DESDecrypst(string data, string key)
        {
            SymmetricAlgorithm tripleDes;
            ICryptoTransform decryptor;

            MemoryStream output = new MemoryStream();
            tripleDes = new TripleDESCryptoServiceProvider();
            // The key must be the same string used with DESEncrypt; padding is left at the
            // provider default, which is PKCS7 and so matches the encryptor.
            tripleDes.Key = Encoding.UTF8.GetBytes(key);
            tripleDes.Mode = CipherMode.ECB;
            // The IV passed here is a random default, but ECB ignores it, so decryption still
            // matches DESEncrypt.
            decryptor = tripleDes.CreateDecryptor(tripleDes.Key, tripleDes.IV);

            byte[] input = Convert.FromBase64String(data);
            CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
            cryptoStream.Write(input, 0, input.Length);
            // With a wrong key, FlushFinalBlock usually fails on invalid padding and the exception
            // propagates, since this method catches nothing.
            cryptoStream.FlushFinalBlock();
            cryptoStream.Close();
            return Encoding.UTF8.GetString(output.ToArray());
        }

        #endregion      

        #region 更新config
        /// <summary>
        /// </summary>
        /// <param name="Key">节点</param>
        /// <param name="Xvalue">值</param>
        /// <param name="path">文件的路径</param>
        /// <returns></returns>
        public static bool UpdateColDiscPlay(string Key, string Xvalue, string path)
        {
            try
            {
                // The file lives in a config folder under path; if that folder does not exist,
                // Save below throws and the method returns false.
                string file = path + @"\config\Configuration.xml";
                if (!File.Exists(file))
                {
                    // A missing file is first created with only an empty Configuration root, so
                    // the lookup below always has a root to attach to.
                    XmlDocument doc = new XmlDocument();
                    XmlElement root = doc.CreateElement("Configuration");
                    doc.AppendChild(root);
                    doc.Save(file);
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(file);
                XmlNode node = xmlDoc.SelectSingleNode("//Configuration");
                // The key is placed inside single quotes in the XPath, so a key containing a
                // single quote makes the expression invalid, ending in the catch and returning
                // false.
                XmlNode childNode = xmlDoc.SelectSingleNode("//Configuration/add[@key='" + Key + "']");
                if (node == null)
                {
                    return false;
                }
                // An existing entry is updated in place and a missing one is appended, so the file
                // never gets two add elements for the same key; for example key Port and value
                // 8080 give <add key="Port" value="8080" />.
                if (childNode != null)
                {
                    XmlElement element = (XmlElement)childNode;
                    element.SetAttribute("key", Key);
                    element.SetAttribute("value", Xvalue);
                }
                else
                {
                    XmlElement ChildElement = xmlDoc.CreateElement("add");
                    XmlAttribute attr = xmlDoc.CreateAttribute("key");
                    attr.InnerText = Key;
                    ChildElement.Attributes.Append(attr);
                    XmlAttribute valueAttr = xmlDoc.CreateAttribute("value");
                    valueAttr.InnerText = Xvalue;
                    ChildElement.Attributes.Append(valueAttr);
                    node.AppendChild(ChildElement);
                }
                // Changes exist only in memory until this save; returning true means the file was
                // written.
                xmlDoc.Save(file);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return false;
            }
        }
        #endregion

        #region 判断端口是否被占用
        /// <summary>
        /// 获取本机端口状态
        /// </summary>
        /// <param name="port">端口</param>
        /// <returns>true为占用 反之未被占用</returns>
        public static bool PortInUse(int port)
        {
            bool inUse = false;
            // Only active TCP listeners on any local address are checked, so a port used only by
            // UDP or by outgoing connections counts as free.
            IPEndPoint[] ipEndPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            for (int i = 0; i < ipEndPoints.Length; i++)
            {
                if (ipEndPoints[i].Port == port)
                {
                    inUse = true;
                    break;
                }
            }
            return inUse;
        }
        #endregion

        #region 编码转换 GB2312 - UTF8
        /// <summary>
        /// GB2312 - Unicode
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string[] GBToUnicode(string[] str)
        {
            string[] resultStr = new string[str.Length];
            // Each string is taken as UTF-8 bytes, converted to GB2312 bytes and read back as
            // GB2312 text; characters GB2312 cannot represent are replaced during the conversion.
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            Encoding unicode = Encoding.GetEncoding("utf-8");

            int ix = 0;
            foreach (string text in str)
            {
                // Any literal "utf-8" in the text becomes "gb2312" here, and UnicodeToutf8 then
                // removes every "gb2312", so "charset=utf-8" ends as "charset=".
                resultStr[ix] =
                gb2312.GetString(
                System.Text.Encoding.Convert(unicode, gb2312, unicode.GetBytes(text))
                ).Replace("utf-8", "gb2312");
                ix++;
            }

            // The result is passed through UnicodeToutf8 before returning, so both conversions and
            // both text replacements always apply together.
            return UnicodeToutf8(resultStr);

        }



        /// <summary>
        /// UnicodeToutf8
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string[] UnicodeToutf8(string[] str)
        {
            string[] resultStr = new string[str.Length];

            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            Encoding unicode = Encoding.GetEncoding("utf-8");

            int i = 0;
            foreach (string text in str)
            {
                // Each string's GB2312 bytes are converted to UTF-8 and decoded, then every
                // literal "gb2312" substring is removed from the result.
                resultStr[i] = unicode.GetString(
                    System.Text.Encoding.Convert(gb2312, unicode, gb2312.GetBytes(text))
                    ).Replace("gb2312", "");
                i++;
            }
            return resultStr;
        }
        #endregion

        #region 提取计算机基础信息
        /// <summary>
        /// 获取计算机信息
        /// </summary>
        /// <returns></returns>
        public static string SetComputerInfo()
        {
            try
            {
                string typeFull = string.Empty;
                string ip = string.Empty;
                string mac = string.Empty;
                string memory = string.Empty;

                RegistryKey rk = Registry.LocalMachine;
                // If this SCSI registry key is missing, rksub is null and the next line throws, so
                // the whole method returns an empty string.
                RegistryKey rksub = rk.OpenSubKey("HARDWARE\\DEVICEMAP\\Scsi\\Scsi Port 0\\Scsi Bus 0\\Target Id 0\\Logical Unit Id 0");
                typeFull = rksub.GetValue("Identifier").ToString() + " "
                    + (rksub.GetValue("SerialNumber") == null ? "" : rksub.GetValue("SerialNumber").ToString())
                    + (Environment.Is64BitOperatingSystem ? " X64位" : " X32位");

                NetworkInterface[] interf = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface ni in interf)
                {
                    // Each adapter's Connection key is read under the network class key; adapters
                    // without one are skipped.
                    string rkname = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + ni.Id + @"\Connection";
                    rk = Registry.LocalMachine;
                    rksub = rk.OpenSubKey(rkname, false);
                    if (rksub != null)
                    {
                        string PnpInstanceID = rksub.GetValue("PnpInstanceID", "").ToString();
                        int MediaSubType = Convert.ToInt32(rksub.GetValue("MediaSubType", 0));
                        // Only adapters whose PnpInstanceID starts with PCI are used, and because
                        // later matches overwrite earlier ones, the last IPv4 address found and
                        // its adapter's MAC are reported.
                        if (PnpInstanceID.Length > 3 &&
                            PnpInstanceID.Substring(0, 3) == "PCI")
                        {
                            UnicastIPAddressInformationCollection unicastIPAddressInformation = ni.GetIPProperties().UnicastAddresses;
                            foreach (UnicastIPAddressInformation ipAddressInformation in unicastIPAddressInformation)
                            {
                                if (ipAddressInformation.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    ip = ipAddressInformation.Address.ToString();
                                    // The MAC is written as colon-separated uppercase hex pairs,
                                    // for example 00:1A:2B:3C:4D:5E.
                                    mac = string.Join(":", ni.GetPhysicalAddress().GetAddressBytes().Select(p => p.ToString("X2")).ToArray());
                                }
                            }
                        }
                    }
                }
                // A non-empty public address from GetOnLineIP replaces the local one; on failure
                // that call returns an empty string, so the local address stays.
                string fanhui = GetOnLineIP();
                if (!string.IsNullOrEmpty(fanhui))
                {
                    ip = fanhui;
                }

                // The value shown after the 系统 label is the executing assembly's version, not an
                // operating system or memory figure.
                memory = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                return "硬件型号：" + typeFull + "\r\n本机IP：" + ip
                    + "\r\nMAC地址：" + mac
                    + "\r\n系统：" + memory + "\r\n应用程序：" + System.IO.Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath);
            }
            catch (Exception ex)
            {
                Logger.Writer.Error(ex.ToString());
                return "";
            }
        }
        #endregion

        #region 获取外网IP
        /// <summary>
        /// 获取外网IP
        /// </summary>
        public static string GetOnLineIP()
        {
            try
            {
                WebClient wc = new WebClient();
                wc.Credentials = CredentialCache.DefaultCredentials;
                // Any network or HTTP error is caught below and turned into an empty string, so
                // callers never see an exception from this method.
                Byte[] pageData = wc.DownloadData("http://2017.ip138.com/ic.asp");
                string ip = System.Text.Encoding.UTF8.GetString(pageData);
                wc.Dispose();
                return Regex.Match(ip, @"(?<=\[)(?:(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d)))\.){3}(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d)))(?=\])").ToString();
            }
            catch
            {
                return "";
            }
        }
        #endregion

        /// <summary>
        /// 程序配置文件中的 BraviVia 服务配置
        /// </summary>
        public static SWFW_Constance ReadFlagInfo()
        {
            // The config path is the entry assembly's full path with .config appended, for example
            // app.exe gives app.exe.config, and the BraviVia_ prefix is passed through to
            // CommonUtil unchanged.
            return CommonUtil.GetSWFWConfigInfo("BraviVia_", System.Reflection.Assembly.GetEntryAssembly().Location + ".config");
        }
 
    }
}
