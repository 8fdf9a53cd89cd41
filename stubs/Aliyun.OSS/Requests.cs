// Stand-in for the Aliyun OSS client's request and result types, as the program uses them.
using System.Collections.Generic;
using System.IO;

namespace Aliyun.OpenServices.OpenStorageService
{
    public class GetObjectRequest
    {
        public GetObjectRequest(string bucketName, string key)
        {
            BucketName = bucketName;
            Key = key;
        }

        public string BucketName { get; private set; }

        public string Key { get; private set; }

        /// <summary>Start and inclusive end byte of the range to read; null for the whole object.</summary>
        public long[] Range { get; private set; }

        public void SetRange(long start, long end)
        {
            Range = new[] { start, end };
        }
    }

    public class ListObjectsRequest
    {
        public ListObjectsRequest(string bucketName)
        {
            BucketName = bucketName;
        }

        public string BucketName { get; private set; }

        public string Prefix { get; set; }

        public string Delimiter { get; set; }

        public string Marker { get; set; }
    }

    /// <summary>
    /// Holds only the summaries. The SDK's listing also carries the next marker, the truncation
    /// flag and the common prefixes, so this stub cannot page past the first batch.
    /// </summary>
    public class ObjectListing
    {
        public ObjectListing(IEnumerable<OssObjectSummary> objectSummaries)
        {
            ObjectSummaries = objectSummaries;
        }

        public IEnumerable<OssObjectSummary> ObjectSummaries { get; private set; }
    }

    public class OssObjectSummary
    {
        public OssObjectSummary(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }

    public class OssObject
    {
        public OssObject(Stream content)
        {
            Content = content;
        }

        public Stream Content { get; private set; }
    }

    public class ObjectMetadata
    {
        public long ContentLength { get; set; }

        public string ContentType { get; set; }

        public string ContentEncoding { get; set; }

        public string CacheControl { get; set; }
    }
}
