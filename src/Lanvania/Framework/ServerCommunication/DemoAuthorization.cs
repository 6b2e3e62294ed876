/*
 * Checks a demo activation code by posting it, upper-cased and turned into JSON, to a fixed
 * authorization endpoint and turning the reply into a boolean. ValidateCode builds the POST
 * request through the rest client factory and runs it with retry, and its continuation hands the
 * response to VerifyResult, which logs the outcome.
 */
using System.Collections.Generic;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace Lanvania.Framework.ServerCommunication
{
    public class DemoAuthorization : IDemoAuthorization
    {
        const string DemoAuthorizationUrl = "http://demoauthorizer.example/api/code";
        private readonly IRestClientFactory _restClientFactory;
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ILogger _logger;

        public DemoAuthorization(IRestClientFactory restClientFactory, IDynamicDataProvider dynamicDataProvider, ILogger logger)
        {
            _restClientFactory = restClientFactory;
            _dynamicDataProvider = dynamicDataProvider;
            _logger = logger;
        }

        public Task<bool> ValidateCode(string code)
        {
            var headers = new Dictionary<string, string>
            {
                { "Content-Type", "application/json" }
            };
            // A null code throws here, before any request is built; upper-casing means "abc" and
            // "ABC" produce the same body.
            var jsonBody = _dynamicDataProvider.GetJson(code.ToUpper());
            var restClient = _restClientFactory.Create(HttpVerb.Post, DemoAuthorizationUrl, jsonBody, headers);

            // The task's result is whatever VerifyResult returns for the response that Execute
            // produced.
            return restClient.Execute(CallFlags.Safe | CallFlags.RetryOnFailure)
                .ContinueWith(x => VerifyResult(x.Result), TaskContinuationOptions.ExecuteSynchronously);
        }

        private bool VerifyResult(RestResponse response)
        {
            // This is true only for a success response, and every other response yields false.
            var validated = false;
            if (response.IsSuccess)
            {
                _logger.Info("Activated device for demo mode", false);
                validated = true;
            }
            else
            {
                // A failure is logged at info level with its status code and error details, and
                // does not throw.
                _logger.InfoFormat(@"Error trying to activate device for demo mode Code: {0} and Message: {1}", response.StatusCode, response.ErrorDetails);
            }

            return validated;
        }
    }
}
