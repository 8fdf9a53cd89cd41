/*
 * Gives each new GatewayAPIRequest its own empty APIId, so callers can set its properties without
 * a null check.
 */
namespace com.ixvonex.openapi.client
{
	public partial class GatewayAPIRequest
	{
		/// <summary>
		/// 实例字段的初始值：API标识先建好，调用方只需填写名称、命名空间和版本
		/// </summary>
		private static void InitializeInstance(GatewayAPIRequest instance)
		{
			instance.apiId = new APIId();
		}
	}
}
