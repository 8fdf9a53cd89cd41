/*
 * Holds two string constants for the refresh and get token grant types.
 */
namespace com.ixvonex.openapi.client.policy
{
	public class GrantType {


		public const string refresh_token = "refresh_token";
		public const string get_token = "get_token";



		public GrantType()
		{
		}

	}

}
