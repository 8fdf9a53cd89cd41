/*
 * Carries the result of a request for storage access: a status code and success flag, a message,
 * the remaining error count, password fields, and a nested Credentials object. The OSS properties
 * and GetLowerFolderPath read straight through to credentials, so they throw
 * NullReferenceException whenever credentials has not been set.
 */
namespace IXTATIX.Client.Common
{
	public class OSSAccessDto
	{
		private int codeValue;

		private Credentials credentialsValue;

		private bool successValue;

		private int remainingErrorTimesValue;

		private string messageValue;

		private string passwordValue;

		private bool updatePwdValue;

		public int code
		{
			get
			{
				return codeValue;
			}
			set
			{
				codeValue = value;
			}
		}

		public Credentials credentials
		{
			get
			{
				return credentialsValue;
			}
			set
			{
				credentialsValue = value;
			}
		}

		public bool success
		{
			get
			{
				return successValue;
			}
			set
			{
				successValue = value;
			}
		}

		public int remainingErrorTimes
		{
			get
			{
				return remainingErrorTimesValue;
			}
			set
			{
				remainingErrorTimesValue = value;
			}
		}

		public string message
		{
			get
			{
				return messageValue;
			}
			set
			{
				messageValue = value;
			}
		}

		public string password
		{
			get
			{
				return passwordValue;
			}
			set
			{
				passwordValue = value;
			}
		}

		public bool updatePwd
		{
			get
			{
				return updatePwdValue;
			}
			set
			{
				updatePwdValue = value;
			}
		}

		/// <summary>
		/// 临时凭证中的 OSS 访问信息
		/// </summary>
		public string OSSEndpoint
		{
			// Reads the nested object on every call, so replacing credentials changes what all
			// these properties return.
			get
			{
				return credentials.endPoint;
			}
		}

		public string OSSAccessKeyId
		{
			get
			{
				return credentials.accessKeyId;
			}
		}

		public string OSSAccessKeySecret
		{
			get
			{
				return credentials.accessKeySecret;
			}
		}

		public string OSSSecurityToken
		{
			get
			{
				return credentials.securityToken;
			}
		}

		public string OSSBucketName
		{
			get
			{
				return credentials.bucketName;
			}
		}

		/// <summary>
		/// 上传目录：凭证目录去掉末尾的 / 并转小写
		/// </summary>
		public string GetLowerFolderPath()
		{
			// TrimEnd removes every trailing slash, so "Data/Upload//" becomes "data/upload".
			// ToLower uses the current culture, and a null folderAddr throws.
			return credentials.folderAddr.TrimEnd('/').ToLower();
		}
	}
}
