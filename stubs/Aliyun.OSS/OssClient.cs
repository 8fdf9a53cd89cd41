// Stand-in for the Aliyun OSS client: a working replacement that keeps each object as a file at
// StorageRoot/<endpoint host>/<bucket>/<key>. Credentials are taken and not checked. A bucket is its
// folder, made by the first PutObject; a missing object raises OssException "NoSuchKey".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Aliyun.OpenServices.OpenStorageService
{
    public class OssClient
    {
        private readonly string host;

        static OssClient()
        {
            StorageRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "oss");
        }

        /// <summary>Folder that holds the endpoints' buckets; default "oss" in the application base directory.</summary>
        public static string StorageRoot { get; set; }

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
            : this(endpoint, accessKeyId, accessKeySecret, null)
        {
        }

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
            : this(new Uri(endpoint.Contains("://") ? endpoint : "http://" + endpoint), accessKeyId, accessKeySecret, securityToken)
        {
        }

        public OssClient(Uri endpoint, string accessKeyId, string accessKeySecret, string securityToken)
            : this(endpoint, accessKeyId, accessKeySecret, securityToken, new ClientConfiguration())
        {
        }

        public OssClient(Uri endpoint, string accessKeyId, string accessKeySecret, string securityToken, ClientConfiguration configuration)
        {
            // The configuration holds the proxy for network calls, which this local client does not make.
            host = endpoint.Host;
        }

        public void PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            string path = ObjectPath(bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream file = File.Create(path))
            {
                content.CopyTo(file);
            }
        }

        public OssObject GetObject(string bucketName, string key)
        {
            return GetObject(new GetObjectRequest(bucketName, key));
        }

        /// <summary>The whole object, or the bytes Start..End (inclusive) when the request has a range.</summary>
        public OssObject GetObject(GetObjectRequest request)
        {
            byte[] data = File.ReadAllBytes(ExistingObjectPath(request.BucketName, request.Key));
            long start = 0, end = data.Length - 1;
            if (request.Range != null)
            {
                if (request.Range[0] >= data.Length)
                    throw new OssException("InvalidRange", "The requested range cannot be satisfied: " + request.Key);
                start = request.Range[0];
                end = Math.Min(request.Range[1] < 0 ? end : request.Range[1], end);
            }
            return new OssObject(new MemoryStream(data, (int)start, (int)(end - start + 1), false));
        }

        public ObjectMetadata GetObjectMetadata(string bucketName, string key)
        {
            return new ObjectMetadata { ContentLength = new FileInfo(ExistingObjectPath(bucketName, key)).Length };
        }

        public void DeleteObject(string bucketName, string key)
        {
            File.Delete(ObjectPath(bucketName, key));
        }

        /// <summary>Keys after Marker that start with Prefix, in order; with a Delimiter, keys holding it after the prefix are left out.</summary>
        public ObjectListing ListObjects(ListObjectsRequest request)
        {
            string bucket = ObjectPath(request.BucketName, "");
            string prefix = request.Prefix ?? "";
            var keys = new List<string>();
            if (Directory.Exists(bucket))
            {
                foreach (string file in Directory.GetFiles(bucket, "*", SearchOption.AllDirectories))
                {
                    string key = file.Substring(bucket.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
                    if (key.StartsWith(prefix, StringComparison.Ordinal)
                        && (string.IsNullOrEmpty(request.Marker) || string.CompareOrdinal(key, request.Marker) > 0)
                        && (string.IsNullOrEmpty(request.Delimiter) || key.IndexOf(request.Delimiter, prefix.Length, StringComparison.Ordinal) < 0))
                        keys.Add(key);
                }
            }
            keys.Sort(string.CompareOrdinal);
            return new ObjectListing(keys.Select(k => new OssObjectSummary(k)).ToList());
        }

        private string ObjectPath(string bucketName, string key)
        {
            return Path.Combine(StorageRoot, host, bucketName, key.Replace('/', Path.DirectorySeparatorChar));
        }

        private string ExistingObjectPath(string bucketName, string key)
        {
            string path = ObjectPath(bucketName, key);
            if (!File.Exists(path))
                throw new OssException("NoSuchKey", "The specified key does not exist: " + key);
            return path;
        }
    }
}
