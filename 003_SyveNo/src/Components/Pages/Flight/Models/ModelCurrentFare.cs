/*
 * Holds UI state for viewing one flight fare: a visibility flag, the fare DTO and its fare bases
 * as titled tabs. CurrentFareBasisTab holds the selected tab value and defaults to 1.
 */
using BlazorComponent;
using Shares.Dtos.DM;
using static Shares.Dtos.DM.DtoFlightRouteRet;
using static Shares.Dtos.DM.DtoFlightRouteRet.DtoFlightRouteFare;

namespace SyveNo.Components.Pages.Flight.Models;

public class ModelCurrentFare
{
    public bool Show { get; set; }
    public DtoFlightRouteFare DtoFare { get; set; } = new DtoFlightRouteFare();

    public StringNumber CurrentFareBasisTab { get; set; } = 1;
    public List<ModelFareBasis> FareBasises { get; set; } = new List<ModelFareBasis>();

    public class ModelFareBasis
    {
        public string TabTitle { get; set; } = "";
        public FlightFareBasis DtoFareBasis { get; set; } = new FlightFareBasis();
    }
}
