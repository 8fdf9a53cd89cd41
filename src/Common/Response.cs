namespace IXTATIX.Client.Common
{
	public class Response
	{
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
