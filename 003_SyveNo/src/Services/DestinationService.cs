/*
 * Supplies destination airport cities. It prefers the "CITIES" entry in local storage and falls
 * back to RegionApi. When the API returns a non-empty list, that list is written back to storage.
 * ExecuteInitAsync fills the service's own list only while that list is empty. GetCities reads
 * storage, or the API, on every call and never touches that list.
 */
using Blazored.LocalStorage;
using Commom;
using MiroNex.Basic;
using Shares.Dtos.DM;

namespace SyveNo.Services
{
    public class DestinationService
    {
        private readonly RegionApi _regionApi;
        private readonly ILocalStorageService _localStorage;
        /// <summary>
        /// Starts as the list injected through the constructor. ExecuteInitAsync replaces the
        /// reference rather than filling the injected list, so other holders of that list do not
        /// see the loaded cities.
        /// </summary>
        private List<DtoDestinationCity> _citys { get; set; }

        public DestinationService(RegionApi regionApi, ILocalStorageService localStorage, List<DtoDestinationCity> citys)
        {
            _regionApi = regionApi;
            _localStorage = localStorage;
            _citys = citys;
        }

        public async Task ExecuteInitAsync(bool? force = null)
        {
            // force only takes effect while the list is empty; once it is filled, every call does
            // nothing, even with force set to true.
            if (_citys.Count == 0)
            {
                List<DtoDestinationCity>? localCitys = await _localStorage.GetItemAsync<List<DtoDestinationCity>>("CITIES");
                if (force == true || localCitys == null || localCitys.Count == 0)
                {
                    DtoRes<List<DtoDestinationCity>> res = await _regionApi.GetDestinationAirportCitiesAsync();
                    if (res.Success)
                    {
                        localCitys = res.Dto;
                        if (localCitys != null && localCitys.Count > 0)
                        {
                            await _localStorage.SetItemAsync("CITIES", localCitys);
                        }
                    }
                }
                // A failed or empty fetch leaves the list empty, so the next call tries again.
                if (localCitys?.Count > 0)
                {
                    _citys = localCitys;
                }
            }
        }
        public async Task<List<DtoDestinationCity>> GetCities()
        {
            List<DtoDestinationCity>? localCities = await _localStorage.GetItemAsync<List<DtoDestinationCity>>("CITIES");
            if (localCities == null || localCities.Count == 0)
            {
                DtoRes<List<DtoDestinationCity>> res = await _regionApi.GetDestinationAirportCitiesAsync();
                if (res.Success)
                {
                    localCities = res.Dto;
                    if (localCities != null && localCities.Count > 0)
                    {
                        await _localStorage.SetItemAsync("CITIES", localCities);
                    }
                }
            }
            // Returns an empty list, never null, when both storage and the API yield nothing.
            return localCities ?? [];
        }
    }
}
