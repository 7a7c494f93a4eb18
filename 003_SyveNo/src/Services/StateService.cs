/*
 * Resets shared flight state by giving it a fresh search request and emptying the result list.
 */
using SyveNo.Models;
using SyveNo.State;

namespace SyveNo.Services
{
    public class StateService
    {
        private readonly FlightStateContainer _flightState;
        public StateService(FlightStateContainer flightState)
        {
            _flightState = flightState;
        }
        public void Clear()
        {
            // Replacing SearchRq raises OnChange; clearing SearchRss in place does not, and a null
            // list stays null.
            _flightState.SearchRq = new FlightSearchRqModel();
            _flightState.SearchRss?.Clear();
        }
    }
}
