/*
 * Gives callers a synchronous entry point to the gateway. The constructors fill one ClientPolicy
 * with the app key and secret, and optionally the host. Every send or execute call builds a fresh
 * HttpClient over that same policy and hands it the request. The generic send returns a typed
 * result and the other send returns a raw string. execute packs a GatewayAPIRequest into a Request
 * before sending it.
 */
using System;
using com.ixvonex.openapi.client.policy;

namespace com.ixvonex.openapi.client
{
    public class SyncAPIClient
    {
        /// <summary>
        /// Shared by every call made through this client; it is set only in the constructors.
        /// </summary>
        private ClientPolicy clientPolicy;

        /// <summary>
        /// SyncAPIClient constructor
        /// </summary>
        /// <param name="appKey">appKey</param>
        /// <param name="appSecret">appSecret</param>
        public SyncAPIClient(String appKey, String appSecret)
        {
            clientPolicy = new ClientPolicy();
            this.clientPolicy.AppKey = appKey;
            this.clientPolicy.SecretKey = appSecret;
        }

        /// <summary>
        /// SyncAPIClient constructor
        /// </summary>
        /// <param name="appKey">appKey</param>
        /// <param name="appSecret">appSecret</param>
        /// <param name="gatewayHost">gatewayHost</param>
        public SyncAPIClient(String appKey, String appSecret, String gatewayHost)
        {
            clientPolicy = new ClientPolicy();
            this.clientPolicy.AppKey = appKey;
            this.clientPolicy.SecretKey = appSecret;
            // Only this constructor sets ServerHost; the two-argument constructor leaves it as
            // ClientPolicy's constructor set it.
            this.clientPolicy.ServerHost = gatewayHost;
        }

        /// <summary>
        /// SyncAPIClient constructor
        /// </summary>
        /// <param name="clientPolicy">clientPolicy</param>
        public SyncAPIClient(ClientPolicy clientPolicy)
        {
            // The given policy is stored as it is, with no key or secret set here.
            this.clientPolicy = clientPolicy;
        }

        /// <summary>
        /// Get generic 
        /// </summary>
        /// <typeparam name="T">T</typeparam>
        /// <param name="request">request entity</param>
        /// <param name="policy">policy</param>
        /// <returns></returns>
        public T send<T>(Request request, RequestPolicy policy)
        {
            // A new HttpClient is built per call, so nothing but clientPolicy carries over between
            // calls.
            com.ixvonex.openapi.client.http.HttpClient client = new com.ixvonex.openapi.client.http.HttpClient(clientPolicy);
            return client.request<T>(request, policy);
        }

        /// <param name="request">request entity</param>
        /// <param name="policy">policy</param>
        /// <returns></returns>
        public String send(Request request, RequestPolicy policy)
        {
            com.ixvonex.openapi.client.http.HttpClient client = new com.ixvonex.openapi.client.http.HttpClient(clientPolicy);
            return client.request(request, policy);

        }

        public Res  execute<Res>(GatewayAPIRequest gatewayAPIRequest,string accessToken)
        {
            com.ixvonex.openapi.client.http.HttpClient client = new com.ixvonex.openapi.client.http.HttpClient(clientPolicy);
            //api请求策略
            RequestPolicy policy = new RequestPolicy();
            //api只支持https
            policy.UseHttps = true;
            //api请求参数
            Request request = new Request();
            // The same gatewayAPIRequest supplies both the ApiId and the entity, sent together
            // with the caller's access token.
            request.ApiId = gatewayAPIRequest.ApiId; 
            request.RequestEntity = gatewayAPIRequest;
            request.AccessToken = accessToken;
            //请求api,返回类型为接口定义中的返回seespanBean
            return client.request<Res>(request, policy);
        }

    }

}
