using SyveNo.Models;
using SyveNo.State;

namespace SyveNo.Services
{
    public class StateService
    {
        private readonly FlightStateContainer fc;
        public StateService(FlightStateContainer _flightState)
        {
            fc = _flightState;
        }
        /// <summary>
        /// Resets the search request through its setter, which raises OnChange. Clearing the result
        /// list in place raises no event.
        /// </summary>
        public void Clear()
        {
            fc.SearchRq = new FlightSearchRqModel();
            fc.SearchRss?.Clear();
        }
    }
}
