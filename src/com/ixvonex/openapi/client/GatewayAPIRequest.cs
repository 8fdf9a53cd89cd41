/*
 * Stores a gateway request's API identifier as a serialized data member, and has each constructor
 * call run the static runtime setup first and then the per-instance setup.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace com.ixvonex.openapi.client
{
	public partial class GatewayAPIRequest
	{
		/// <summary>
		/// Order 0 puts this member first when the type is serialized as a data contract.
		/// </summary>
		[DataMember(Order = 0)]
		private APIId apiId;

		public APIId ApiId {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return apiId;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				apiId = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GatewayAPIRequest()
		{
			InitializeRuntime();
			InitializeInstance(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			cH8IXcwQY4Peh2qpAn.xrUtBVoaXtCT6B0w6a.zwLOo2nzDS36B();
		}
	}
}
