/*
 * Pairs a dynamically typed data payload with a ResContent; members of data are bound only at run
 * time.
 */
namespace IXTATIX.Client.Common
{
	public class Response
	{
		/// <summary>
		/// 电子税务局返回的数据（tinycode、json、gnmwsukey）
		/// </summary>
		public dynamic data { get; set; }

		private ResContent responseValue;

		public ResContent response
		{
			get
			{
				return responseValue;
			}
			set
			{
				responseValue = value;
			}
		}
	}
}
