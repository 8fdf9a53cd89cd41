/*
 * Holds three strings (uCertInfo, returnCode and otherInfo) as plain read-write properties. The
 * returnCode is kept as text, and nothing here checks or converts it.
 */
namespace IXTATIX.Client.Common
{
	public class ResContent
	{
		private string uCertInfoValue;

		private string returnCodeValue;

		private string otherInfoValue;

		public string otherInfo
		{
			get
			{
				return otherInfoValue;
			}
			set
			{
				otherInfoValue = value;
			}
		}

		public string returnCode
		{
			get
			{
				return returnCodeValue;
			}
			set
			{
				returnCodeValue = value;
			}
		}

		public string uCertInfo
		{
			get
			{
				return uCertInfoValue;
			}
			set
			{
				uCertInfoValue = value;
			}
		}
	}
}
