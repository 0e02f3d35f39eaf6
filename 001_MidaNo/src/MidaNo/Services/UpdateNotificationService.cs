/*
 * Asks the service for a newer package and downloads installers through an injected HttpClient.
 * The update query posts the installed package as JSON to the Dsl host, while downloads fetch
 * whatever absolute URL the caller passes.
 */
using System.Net.Http;
using System.Text;
using MidaNo.Device.Package;
using Newtonsoft.Json;

namespace MidaNo.Services
{
    public class UpdateNotificationService : IUpdateNotificationService
    {
        private readonly IHostDomain _hostDomain;
        private readonly HttpClient _httpClient;

        public UpdateNotificationService(IHostDomain hostDomain, HttpClient httpClient)
        {
            _hostDomain = hostDomain;
            _httpClient = httpClient;
        }

        public AvailableUpdatePackageResponse GetUpdatedPackage(InstalledPackage installedPackage)
        {
            var url = ServiceRequestBase.CreateEndpointUriString(_hostDomain.Dsl, Properties.API.UpdateAvailable_v4);
            var content = new StringContent(JsonConvert.SerializeObject(installedPackage), Encoding.UTF8, "application/json");
            var result = _httpClient.PostAsync(url, content).ToResponseResult<AvailableUpdatePackageResponse>();
            // The whole result is logged at debug level, and then only its Content is returned.
            Logger.Debug(result.ToString());
            return result.Content;
        }

        public byte[] DownloadInstaller(string downloadUrl)
        {
            return _httpClient.GetAsync(downloadUrl).ToResponseResult<byte[]>().Content;
        }
    }
}
