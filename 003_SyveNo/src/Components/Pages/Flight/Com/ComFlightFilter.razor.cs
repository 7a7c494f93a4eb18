/*
 * Runs a flight filter panel with five bound selections, each a parameter list paired with a
 * Changed callback and a temp list. mOpen sets Value and fills every temp list from its bound
 * parameter through TryDeepClone, so the markup edits only the temp lists. mOK passes all five
 * temp lists back to the parent through their callbacks and then clears Value. mCancel clears
 * Value without invoking any callback, which leaves the parent's lists untouched.
 */
using BlazorComponent;
using SyveNo.Components.Shared.Form;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
namespace SyveNo.Components.Pages.Flight.Com;

[Authorize]
public partial class ComFlightFilter
{
    [Inject]
    private IPopupService _popSvc { get; set; } = default!;
    public bool Value { get; set; }
    [Parameter]
    public List<string> zzjt { get; set; }
    public List<string> tempZzjt { get; set; }
    [Parameter]
    public EventCallback<List<string>> zzjtChanged { get; set; }
    /// <summary>
    /// Maps each display label to the value kept in zzjt; timeOptions below does the same, with
    /// values in HHmm-HHmm form such as 0600-1159.
    /// </summary>
    public Dictionary<string, string> zzjtOptions = new Dictionary<string, string>{
        {"屏蔽中转","filterZZ"},{"屏蔽经停","filterJT"},
    };
    [Parameter]
    public List<string> times { get; set; }
    public List<string> tempTimes { get; set; }
    [Parameter]
    public EventCallback<List<string>> timesChanged { get; set; }
    private Dictionary<string, string> timeOptions = new Dictionary<string, string>{
        {"凌晨：00:00-05:59","0000-0559"},
        {"早上：06:00-11:59","0600-1159"},
        {"下午：12:00-17:59","1200-1759"},
        {"晚上：18:00-23:59","1800-2359"}
    };
    [Parameter]
    public List<string> airlines { get; set; }
    public List<string> tempAirlines { get; set; }
    [Parameter]
    public EventCallback<List<string>> airlinesChanged { get; set; }
    [Parameter]
    public Dictionary<string, string> airlineOptions { get; set; }
    [Parameter]
    public List<string> departureAirports { get; set; }
    public List<string> tempDepartureAirports { get; set; }
    [Parameter]
    public EventCallback<List<string>> departureAirportsChanged { get; set; }
    [Parameter]
    public Dictionary<string, string> departureAirportOptions { get; set; }
    [Parameter]
    public List<string> arrivalAirports { get; set; }
    public List<string> tempArrivalAirports { get; set; }
    [Parameter]
    public EventCallback<List<string>> arrivalAirportsChanged { get; set; }
    [Parameter]
    public Dictionary<string, string> arrivalAirportOptions { get; set; }

    public void mOpen()
    {
        Value = true;
        // Each call replaces the temp lists with fresh ones taken from the current parameters, so
        // any unsaved edits from an earlier opening are dropped.
        tempZzjt = zzjt.TryDeepClone();
        tempAirlines = airlines.TryDeepClone();
        tempTimes = times.TryDeepClone();
        tempDepartureAirports = departureAirports.TryDeepClone();
        tempArrivalAirports = arrivalAirports.TryDeepClone();
    }

    private async Task mOK()
    {
        // All five callbacks start together, and Value is cleared only after every one completes;
        // if any throws, WhenAll rethrows and Value stays true.
        await Task.WhenAll(new Task[] {
            zzjtChanged.InvokeAsync(tempZzjt),
            timesChanged.InvokeAsync(tempTimes),
            airlinesChanged.InvokeAsync(tempAirlines),
            departureAirportsChanged.InvokeAsync(tempDepartureAirports),
            arrivalAirportsChanged.InvokeAsync(tempArrivalAirports)
        });
        Value = false;
    }

    private void mCancel()
    {
        // The temp lists are left as they are; the next mOpen overwrites them.
        Value = false;
    }
}
