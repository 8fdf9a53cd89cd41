/*
 * Tests the declaration upload paths against the shared test server: counting and numbering
 * declaration lines from downloaded XML, sending numbers with their files inline, storing a file
 * in OSS and announcing its path, the SOAP upload, and the signed gateway that issues OSS tokens
 * and takes upload notices. Assertions read back what the server logged, through
 * ServerFixture.Last or the files saved beside each logged request, so they check the requests the
 * client built and not only the codes it got back. OSS objects are checked as local files under
 * OssClient.StorageRoot, laid out as host, bucket, then key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using com.ixvonex.openapi.client;
using com.ixvonex.openapi.client.entity;
using com.ixvonex.openapi.client.exception;
using com.ixvonex.openapi.client.policy;
using com.ixvonex.openapi.client.serialize;
using IXTATIX.Client.Common;
using IXTATIX.Client.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IXTATIX.Client.Tests
{
    /// <summary>BGD numbers and files to the company server (files sent inline: DialogJobTests.FirstSync), SOAP upload, OSS through the gateway.</summary>
    [Collection("server")]
    public class BgdUploadTests
    {
        // A downloaded declaration: one fpdm with its date, two line numbers beside it.
        private const string Declaration = "<data><bgd><head><fpdm>530120240001</fpdm><ljrq>20240102</ljrq></head><fphx>1</fphx><fphx>12</fphx></bgd></data>";

        /// <summary>
        /// xUnit runs the classes of the server collection one at a time and gives them one
        /// ServerFixture, which is why a test can read the latest logged request and change static
        /// flags.
        /// </summary>
        private readonly ServerFixture env;

        public BgdUploadTests(ServerFixture env)
        {
            this.env = env;
        }

        /// <summary>
        /// Takes the last path Files returns for the route and drops its .json extension to get the
        /// folder beside the logged request where the uploaded files were kept. It then reads the
        /// named file from that folder as text.
        /// </summary>
        private string Attachment(string route, string name) =>
            File.ReadAllText(Path.Combine(env.Server.Files(route).Last().Replace(".json", ""), name));

        [Fact]
        public void BgdNumbersAreCountedFromTheFileAndUploadedWithIt()
        {
            ConfigEntity c = ServerFixture.Company();
            int bgdCount = 0, rowCount = 0;
            // Each declaration adds one to bgdCount and one per fphx element to rowCount, so two
            // copies of a two-line declaration give 2 and 4.
            BusinessDataBiz.GetBgdNumInfo(new List<string> { Declaration, Declaration }, ref bgdCount, ref rowCount);
            Assert.Equal(new[] { 2, 4 }, new[] { bgdCount, rowCount });

            List<BgdNoEntity> numbers = BusinessDataBiz.GetBgdNoList(new List<string> { Declaration });
            Assert.Equal(new[] { "530120240001001", "530120240001012" }, numbers.Select(n => n.bgdNo));
            Assert.All(numbers, n => Assert.Equal("20240102", n.ljDate));
            // One malformed document discards the whole list.
            Assert.Empty(BusinessDataBiz.GetBgdNoList(new List<string> { Declaration, "<data><fpdm>" }));
            // With no room for new lines, line 12 goes and the line already uploaded stays.
            Assert.Equal(new[] { Declaration.Replace("<fphx>12</fphx>", "") },
                BusinessDataBiz.GetUploadBgdNoList(new List<string> { Declaration }, new List<string> { "530120240001001" }, 0));

            // The numbers travel in the JSON body, and each declaration is attached under the file
            // name at the same position in the names list.
            CompactPostRes res = BusinessDataBiz.SerialUploadBgdNo(c.HGDM, c.Code, c.Phone, c.UserGuid, numbers,
                new List<string> { Declaration }, new List<string> { "bgd1.xml" });
            Assert.Equal(200, res.code);
            // The logged request splits into a token part carrying the customs code and a body
            // array holding the numbers in order.
            JObject kept = env.Last("generatorNo");
            Assert.Equal(c.HGDM, (string)kept["token"]["hgdm"]);
            Assert.Equal("530120240001001", (string)kept["body"][0]["bgdNo"]);
            Assert.Equal(Declaration, Attachment("generatorNo", "bgd1.xml"));
        }

        [Fact]
        public void NewRouteStoresTheFileInOssAndNoticesItsPath()
        {
            // The OSS branch once TestSerialSignState holds temporary access (it needs the card vendor's COption.dll): PutObject, then the notice.
            ConfigEntity c = ServerFixture.Company();
            // The endpoint's host becomes the first folder under StorageRoot, so the key and
            // secret values have no effect on where the object lands.
            var access = new OSSAccessDto { credentials = new Credentials { endPoint = "http://oss.local", bucketName = "bgd", folderAddr = "TD8/", accessKeyId = "id", accessKeySecret = "s", securityToken = "t" } };

            // PutObject answers 0 on success. The key is the GetLowerFolderPath folder plus the
            // file name, and the folder appears on disk lowercased, so TD8 becomes td8.
            Assert.Equal(0, BusinessDataBiz.PutObject(access, "", access.GetLowerFolderPath() + "/oss1.xml", Declaration));
            Assert.Equal(Declaration, File.ReadAllText(Path.Combine(Aliyun.OpenServices.OpenStorageService.OssClient.StorageRoot, "oss.local", "bgd", "td8", "oss1.xml")));

            // Serial_bravivia_flag is static, so it is cleared right after the notice. While it is
            // set, the notice goes out with requestSource bravivia.
            TOAD_FrameworkInfomation.Serial_bravivia_flag = true;
            Assert.Equal(200, BusinessDataBiz.NoticeSerialBgdPath(c, new List<string> { "oss1.xml" }, "1").code);
            TOAD_FrameworkInfomation.Serial_bravivia_flag = false;
            // The notice is logged under queryStatus, and its param holds the file names as an
            // array, the autoFlag passed in, the request source and the company's QyId.
            JObject param = (JObject)env.Last("queryStatus")["param"];
            Assert.Equal(new[] { "oss1.xml", "1", "bravivia", c.QyId }, new[] { (string)param["bgdFileName"][0], (string)param["autoFlag"], (string)param["requestSource"], (string)param["qyId"] });
        }

        [Fact]
        public void SoapUploadGetsATokenThenSendsTheFiles()
        {
            // BGD_UP receives each file as the Base64 of its local path, not of its contents.
            string path = Convert.ToBase64String(Encoding.UTF8.GetBytes(@"C:\BGD\530120240001.xml"));
            JObject reply = new BgdUpWebService().BGD_UP(new Expand { CPCODE = "4403960001", FILE = new List<string> { path } });

            Assert.Equal("2000", (string)reply["BGD_UPResult"]["DATA_MODEL"]["Response"]["RTN_CODE"]);
            Assert.Equal("2000", (string)reply["BGD_UPResult"]["MSG"]["Data"][0]["BINPUTFLAG"]);
            // Skip keeps only the last two logged ycsb calls. The token request comes first and
            // the file send second, and only the first is checked for the CPCODE passed in Expand.
            var calls = env.Server.Files("ycsb").Skip(env.Server.Files("ycsb").Length - 2).Select(f => JObject.Parse(File.ReadAllText(f))).ToArray();
            Assert.Equal(new[] { "EG010001", "EG009951" }, calls.Select(x => (string)x["request"]["SERVICE"]["HEAD"]["TRAN_ID"]));
            Assert.Equal("4403960001", (string)calls[0]["request"]["SERVICE"]["HEAD"]["EXPAND"]["CPCODE"]);
        }

        [Fact]
        public void OssTokenUploadAndNoticeGoThroughTheSignedGateway()
        {
            OSSTokenResponse token = BgdUploadOSS.Instance.GetOssToken();
            Assert.Equal("200", token.code);

            // Only the archive's name matters here, because it becomes the last part of the object
            // key under saas/EPORT.
            string zip = Path.Combine(env.Temp, "EPORT_530120240001.zip");
            File.WriteAllBytes(zip, Encoding.UTF8.GetBytes(Declaration));
            Assert.True(BgdUploadOSS.Instance.UploadBgdToYDTOSS(zip, token.data));
            Assert.True(File.Exists(Path.Combine(Aliyun.OpenServices.OpenStorageService.OssClient.StorageRoot,
                "oss-cn-beijing.aliyuncs.com", BgdUploadOSS.OSS_BUCKETNAME, "saas", "EPORT", "EPORT_530120240001.zip")));

            // The notice carries the local file's MD5 with its names, and the gateway answers with
            // the object key it stored.
            NotifyFileResponse notice = BgdUploadOSS.Instance.NotifyResult(new Dictionary<string, string>
            {
                { "notifyFileName", "EPORT_530120240001.zip" }, { "fileName", "EPORT_530120240001.zip" }, { "fileMd5", BusinessDataBiz.GetMD5HashFromFile(zip) }
            });
            Assert.Equal(new[] { "200", "saas/EPORT/EPORT_530120240001.zip" }, new[] { notice.code, notice.data });
        }

        [Fact]
        public void GatewayRefusesAWrongSignature()
        {
            // The app key, base URL and method match BgdUploadOSS and only the secret differs. A
            // rejection can therefore come only from the signature check, and it surfaces as an
            // OceanException.
            var client = new SyncAPIClient(BgdUploadOSS.DEFAULT_APP_KEY, "not-the-secret", BgdUploadOSS.DEFAULT_BASEURL);
            var request = new Request { ApiId = new APIId { Name = BgdUploadOSS.GET_TOKEN_METHOD, NamespaceValue = BgdUploadOSS.DEFAULT_DEFAULT_NAMESPACE, Version = 1 } };
            var e = Assert.Throws<OceanException>(() => client.send<OSSTokenResponse>(request, new RequestPolicy { UseHttps = true }));
            Assert.Contains("signature", e.Message);
        }

        /// <summary>
        /// A public field with a matching Get method, which is the shape the form serializer reads
        /// from.
        /// </summary>
        public class FileImport
        {
            public string id;
            public string GetId() => id;
        }

        [Fact]
        public void FormFieldsFindTheirGettersUnderATurkishCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            // Under tr-TR, upper-casing the i of id gives a dotted capital I. A culture-sensitive
            // lookup would then build a getter name that misses GetId, and the field would not be
            // found.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                Dictionary<string, object> fields = SerializerProvider.getInstance().getSerializer(Constants.CONTENT_TYPE_FORM).serialize(new FileImport { id = "EPORT_530120240001" });
                Assert.Equal("EPORT_530120240001", fields["id"]);
            }
            finally
            {
                // The culture belongs to the thread, so it is restored even when the assertion
                // fails, keeping it out of later tests on the same thread.
                Thread.CurrentThread.CurrentCulture = before;
            }
        }
    }
}
