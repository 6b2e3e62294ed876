/*
 * Builds the base address of each cloud service from an environment prefix. The prefix comes from
 * an explicit override when one is set, otherwise from the site code provider, and is always
 * lower-cased. The four API properties differ only in the service name passed to one builder, so a
 * prefix change takes effect on the next read.
 */
using System;

namespace Lanvania.Framework.ServerCommunication
{
    public class CloudUrlProvider : ICloudUrlProvider
    {
        private readonly ICloudSiteCodeProvider _cloudSiteCodeProvider;
        private string _environmentPrefix;

        public CloudUrlProvider(ICloudSiteCodeProvider cloudSiteCodeProvider)
        {
            _cloudSiteCodeProvider = cloudSiteCodeProvider;
        }

        public Uri SequencerApi
        {
            get { return GetUrlForApiByName("sequencer"); }
        }

        public Uri ManagerApi
        {
            get { return GetUrlForApiByName("manager"); }
        }

        public Uri LogApi
        {
            get { return GetUrlForApiByName("logger"); }
        }

        public Uri StudentDataApi
        {
            get { return GetUrlForApiByName("studentdata"); }
        }

        private Uri GetUrlForApiByName(string name)
        {
            if (EnvironmentPrefix.EndsWith("_cloud")) {
                // Cloud services are allocated individual ports only on the cloud instance
                string actualName = EnvironmentPrefix.Replace("_cloud", string.Empty);
                switch (name)
                {
                    case "manager":
                        return new Uri("http://" + actualName);
                    case "sequencer":
                        return new Uri("http://" + actualName + ":81");
                    case "logger":
                        return new Uri("http://" + actualName + ":82");
                    case "studentdata":
                        return new Uri("http://" + actualName + ":83");
                    default:
                        throw new ArgumentException("Unknown API name for local dev environment");
                }
            }

            // Here onward applies for every other environment
            string scheme = "https";
            // If _http, the environment is running over unencrypted connection
            string actualEnvironmentPrefix = EnvironmentPrefix;
            // Other prefixes give one host per service, with the service name appended directly:
            // "qa-" gives host qa-manager over https, and "qa-_http" gives the same host over
            // http.
            if (actualEnvironmentPrefix.EndsWith("_http"))
            {
                scheme = "http";
                actualEnvironmentPrefix = actualEnvironmentPrefix.Replace("_http", string.Empty);
            }
            return new Uri($"{scheme}://{actualEnvironmentPrefix}{name}.my.service.example");
        }

        public string EnvironmentPrefix {
            // The override wins even when it is empty. At least one source must be non-null,
            // because ToLower is called on the result.
            get { return (_environmentPrefix ?? _cloudSiteCodeProvider.EnvironmentPrefix).ToLower(); }
            set { _environmentPrefix = value; }
        }
    }
}
