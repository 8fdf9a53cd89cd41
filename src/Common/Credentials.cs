/*
 * Holds one set of storage access values (key id, key secret, security token, expiration, bucket
 * name, endpoint and folder address), each as a read-write string over its own backing field. The
 * read-only bucket and prefix properties read the same backing fields as bucketName and endPoint,
 * so they always show whatever was last set through those two.
 */
namespace IXTATIX.Client.Common
{
	public class Credentials
	{
		private string accessKeyIdValue;

		private string accessKeySecretValue;

		private string bucketNameValue;

		private string endPointValue;

		/// <summary>
		/// The expiration is kept as a string exactly as set; nothing in this class parses it or
		/// compares it with the clock.
		/// </summary>
		private string expirationValue;

		private string securityTokenValue;

		private string folderAddrValue;

		public string accessKeyId
		{
			get
			{
				return accessKeyIdValue;
			}
			set
			{
				accessKeyIdValue = value;
			}
		}

		public string accessKeySecret
		{
			get
			{
				return accessKeySecretValue;
			}
			set
			{
				accessKeySecretValue = value;
			}
		}

		public string bucketName
		{
			get
			{
				return bucketNameValue;
			}
			set
			{
				bucketNameValue = value;
			}
		}

		public string endPoint
		{
			get
			{
				return endPointValue;
			}
			set
			{
				endPointValue = value;
			}
		}

		public string expiration
		{
			get
			{
				return expirationValue;
			}
			set
			{
				expirationValue = value;
			}
		}

		public string securityToken
		{
			get
			{
				return securityTokenValue;
			}
			set
			{
				securityTokenValue = value;
			}
		}

		public string folderAddr
		{
			get
			{
				return folderAddrValue;
			}
			set
			{
				folderAddrValue = value;
			}
		}

		/// <summary>
		/// 存储桶（即 bucketName）
		/// </summary>
		public string bucket
		{
			get
			{
				return bucketNameValue;
			}
		}

		/// <summary>
		/// 访问地址前缀（即 endPoint）
		/// </summary>
		public string prefix
		{
			get
			{
				return endPointValue;
			}
		}
	}
}
