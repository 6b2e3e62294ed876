/*
 * Reads and writes per-key student data on the sequencer service over REST and reports each
 * outcome through an event rather than a returned task. Both calls build the same key URL, start
 * an async request with retry, and raise the matching event when it finishes, on the thread that
 * completed the request. Read results keep the raw response text and convert it only when a
 * handler calls GetValue<T>, using the same JSON provider that serializes writes. Write results
 * carry back the value that was sent.
 */
using System;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Framework;
using ValneRex.Primitives;
using Newtonsoft.Json;

namespace Assets.Source.Framework.ServerCommunication
{
    public class CloudStudentDataProvider : IStudentDataProvider
    {
        private readonly IRestClientFactory _restClientFactory;
        private readonly ICloudUrlProvider _urlProvider;
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public CloudStudentDataProvider(IRestClientFactory restClientFactory, ICloudUrlProvider urlProvider, IDynamicDataProvider dynamicDataProvider) {
            _restClientFactory = restClientFactory;
            _urlProvider = urlProvider;
            _dynamicDataProvider = dynamicDataProvider;
        }

        public event EventHandler<StudentDataProviderEventArgs> OnGetValueCompleted;
        public event EventHandler<StudentDataProviderEventArgs> OnSetValueCompleted;

        public void GetValueAsync(string key) {
            // The leading slash makes the path absolute, so it replaces any path on the sequencer
            // base address and keeps only its scheme, host and port.
            Uri url = new Uri(_urlProvider.SequencerApi, "/v0.2/studentData/" + key);
            IRestClient restClient = _restClientFactory.Create(HttpVerb.GET, url.ToString());
            restClient.Execute(CallFlags.Async | CallFlags.Retry).ContinueWith(x => {
                OnGetValueCompleted.RaiseEvent(this, new GetCloudStudentDataProviderEventArgs(key, x.Result.Content, x.Result.IsSuccess, _dynamicDataProvider));
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        public void SetValueAsync<T>(string key, T value) {
            Uri url = new Uri(_urlProvider.SequencerApi, "/v0.2/studentData/" + key);
            // The value is serialized to JSON before the request is built, and that text is the
            // PUT body.
            string data = _dynamicDataProvider.GetJson(value);
            IRestClient restClient = _restClientFactory.Create(HttpVerb.PUT, url.ToString(), data);
            restClient.Execute(CallFlags.Async | CallFlags.Retry).ContinueWith(x => {
                OnSetValueCompleted.RaiseEvent(this, new SetCloudStudentDataProviderEventArgs(key, value, x.Result.IsSuccess));
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        private class GetCloudStudentDataProviderEventArgs : StudentDataProviderEventArgs
        {
            private readonly string _value;
            private readonly IDynamicDataProvider _dynamicDataProvider;

            public GetCloudStudentDataProviderEventArgs(string key, string value, bool success, IDynamicDataProvider dynamicDataProvider) : base(key, success)
            {
                _value = value;
                _dynamicDataProvider = dynamicDataProvider;
            }

            /// <summary>
            /// Parsing happens again on each call, so different handlers can read the same response
            /// as different types.
            /// </summary>
            public override T GetValue<T>() {
                if (!Success)
                    throw new InvalidOperationException("Can't GetValue from StudentDataProviderEventArgs if Success == false");

                // An empty body is a successful read with nothing stored: int gives 0 and
                // reference types give null.
                if (string.IsNullOrEmpty(_value)) return default(T);

                try {
                    return _dynamicDataProvider.GetFromJson<T>(_value);
                } catch (JsonReaderException) {
                    // Failed to parse value
                    return default(T);
                }
            }
        }

        private class SetCloudStudentDataProviderEventArgs : StudentDataProviderEventArgs
        {
            private readonly object _value;

            public SetCloudStudentDataProviderEventArgs(string key, object value, bool success) : base(key, success)
            {
                _value = value;
            }

            /// <summary>
            /// Returns the object passed to SetValueAsync. T must be that object's type or one it
            /// casts to, otherwise the cast throws InvalidCastException.
            /// </summary>
            public override T GetValue<T>() {
                return (T) _value;
            }
        }
    }
}
