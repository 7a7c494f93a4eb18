/*
 * Lets the user pick up to nine flight passengers, from paged internal user lists or from paged
 * credential records, and hands the choice back through a two-way Value binding. mOpen opens a
 * bottom sheet when the flight search carries an approval and business-trip control is on, and a
 * dialog otherwise. It also works on a copy of Value in SelectedPassengers and resets both paged
 * queries, after which the infinite-scroll handlers fill dialogUsers and dialogCLKs page by page.
 * mSelectPassenger toggles entries, and mOK checks remaining seats before raising ValueChanged and
 * onDone.
 */
using BlazorComponent;
using ClientApi.Order;
using SyveNo.Components.Pages.Flight.Com;
using SyveNo.Libraries;
using SyveNo.Models;
using SyveNo.Services;
using SyveNo.State;
using Masa.Blazor;
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Shares.Dtos.Client;
using Shares.Enums;
using static BlazorComponent.Attributes.CustomEventArgs;
using IDialogService = Masa.Blazor.IDialogService;

namespace SyveNo.Components.Shared.Com;
[Authorize]
public partial class ComUsersSelector:IDisposable
{
    public ComPassenger refComPassenger { get; set; }
    [Parameter]
    public bool? hide { get; set; }
    [Parameter]
    public EnumTravelMode travelMode { get; set; }


    [Parameter]
    public List<ModelFlightPassenger> Value { get; set; }

  
    public List<ModelFlightPassenger> SelectedPassengers { get; set; }

    /// <summary>
    /// Reloads the signed-in user's info into userInfo each time parameters are set.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        
         userInfo = await _userSvc.GetUserInfo(false);
    }

    public void mOpen()
    {
        if (flightState?.SearchRq?.Approval!=null&&flightState.ControlInfo.BusinessTripControlUser)//创建单据，已经走申请分支
        {
            bottomSheet = true;
            dialog = false;
            // sqdPassengers is emptied on every open, so when the approval lists more than nine
            // users it stays empty.
            sqdPassengers.Clear();
            if (flightState.SearchRq.Approval.UserList.Count()<=9)
            {
                // SelectedOrganization is filled only when UserOrganizationId is present, which
                // matters because mSelectPassenger does not add new entries that have no
                // organization.
                sqdPassengers.AddRange(flightState.SearchRq.Approval.UserList.Select(q=>new ModelFlightPassenger()
                {
                    UserId = q.UserId,
                    Username = q.UserName??"",
                    EmployeeName = q.Name,
                    Mobile = q.Phone??"",
                    SelectedOrganization = q.UserOrganizationId!=null?new Shares.Dtos.Client.DtoOrderUser.Organization()
                    {
                        Id = (Guid)q.UserOrganizationId,
                        CompanyId = q.CompanyId,
                        CompanyCode = q.CompanyCode,
                        CompanyName = q.CompanyName,
                        CostCenterId = q.CostCenterId,
                        CostCenterCode = q.CostCenterCode,
                        CostCenterName = q.CostCenterName,
                        DepartmentId = q.DepartmentId,
                        DepartmentCode = q.DepartmentCode,
                        DepartmentName = q.DepartmentName,
                        SettlementEntityId = q.SettlementEntityId,
                        SettlementEntityCode = q.SettlementEntityCode,
                        SettlementEntityName = q.SettlementEntityName,
                    }:null
                }).ToList()??new List<ModelFlightPassenger>());
            }
            // SelectedPassengers is edited during the session and only reaches the bound Value
            // when mOK raises ValueChanged.
            SelectedPassengers = Value.TryDeepClone();
        }
        else
        {
            dialog = true;
            bottomSheet = false;
            SelectedPassengers = Value.TryDeepClone();
        }
        
        // Guards against a null result so the selection methods can use the list without further
        // checks.
        if (SelectedPassengers==null)
        {
            SelectedPassengers = new List<ModelFlightPassenger>();
        }

        // For 因私 travel the CLK tab is preselected.
        if (travelMode == EnumTravelMode.因私)
        {
            tabs = "CLK";
        }
        
        // Both lists are reset on every open, so the infinite scrolls reload from page 1 with the
        // current search text.
        mUserQuery();
        mCLKQuery();

    }

    /// <summary>
    /// Toggles a passenger by UserId. A new entry is refused at nine passengers, is skipped when
    /// SelectedOrganization is null, and otherwise gets an Rph one above the current maximum (Rphs
    /// 1 and 3 give 4). For an existing entry, a different credential replaces the stored
    /// CredentialId, while the same credential or no credential removes the entry.
    /// </summary>
    private async Task mSelectPassenger(ModelFlightPassenger user)
    {
        var item = SelectedPassengers.Where(q=>q.UserId == user.UserId).FirstOrDefault();
        if (item==null)
        {
            if (SelectedPassengers.Count()>=9)
            {
                await _popSvc.ShowToast("出行人最多添加9人", AlertTypes.Info);
                return;
            }
            
            if (user.SelectedOrganization!=null)
            {
                if (SelectedPassengers.Count>0)
                {
                    user.Rph = SelectedPassengers.Max(q=>q.Rph)+1;
                }
                else
                {
                    user.Rph = 1;
                }
                SelectedPassengers.Add(user);
            }
        }
        else
        {
            if (user.CredentialId!=null)
            {
                if (item.CredentialId==null||item.CredentialId!=user.CredentialId)
                {
                    item.CredentialId = user.CredentialId;
                }else{
                    SelectedPassengers.Remove(item);
                }
            }
            else
            {
                SelectedPassengers.Remove(item);
            }
           
        }


    }

    /// <summary>
    /// Loads the credential with the given Id and toggles the first row via mSelectPassenger; the
    /// toast shows whatever the toggle did, and nothing happens when no rows come back.
    /// </summary>
    private async Task mSelectPassengerById(Guid id)
    {
        var res = await _userApi.GetUserCredentialList(new DtoOrderUserCredentialReq(){Id=id});
        if (res!=null&&res.Dto!=null&&res.Dto.List.Count()>0)
        {
            var item = PassengerDtoToModel(res.Dto.List[0]);
            await mSelectPassenger(item);
            await _popSvc.ShowToast("已为您选中新添加的出行人", AlertTypes.None);
        }
    }



    async Task mOK()
    {
        // Blocks confirmation when any fare basis of any selected fare has fewer seats left than
        // passengers chosen; CabinQuantity 3 with 4 passengers stops here. Results without a
        // selected fare are passed over by the == true test.
        if (flightState.SearchRss!=null && flightState.SearchRss.Any(rs=> (rs.SelectedRouteAndFare?.SelectedFare?.FareBasises.Any(fb=>fb.CabinQuantity<SelectedPassengers.Count))==true ))
        {
            await _popSvc.ShowToast("人员数量超过剩余舱位座位数，无法选择", AlertTypes.None);
            return;
        }
        // ValueChanged is raised before the sheets close and onDone runs, so the parent receives
        // the new list first.
        await ValueChanged.InvokeAsync(SelectedPassengers);
        dialog = false;
        bottomSheet = false;
        await onDone.InvokeAsync();
    }

    [Parameter]
    public EventCallback<List<ModelFlightPassenger>> ValueChanged { get; set; }

    public string userQuery { get; set; }
    public string clkQuery { get; set; }

    public List<ModelFlightPassenger> dialogUsers { get; set; } = new List<ModelFlightPassenger>();

    public List<ModelFlightPassenger> dialogCLKs { get; set; } = new List<ModelFlightPassenger>();

    async Task OnUserLoad(InfiniteScrollLoadEventArgs args)
    {
        // pageUserNum is the next page to request, with a page size of 10 and filtered by
        // userQuery; mUserQuery resets it to 1.
        var res = await _userApi.GetUserList(pageUserNum, 10, userQuery);
        if (res.Success)
        {
            var items = res.Dto.List?.Select(q => new ModelFlightPassenger()
            {
                Mobile = q.Phone ?? "",
                UserId = q.Id,
                EmployeeName = q.Name ?? "",
                Username = q.UserName ?? "",
                OrganizationList = q.OrganizationList,
                SelectedOrganization = q.OrganizationList.Where(a => a.IsMain).FirstOrDefault(),
                UserControl = q.UserControl,
            }
            ).ToList();
            // The page counter advances on every successful response, even one with a null list.
            pageUserNum++;
            if (items != null)
            {
                // A page shorter than the page size of 10 is taken as the last one and reported as
                // Empty instead of Ok.
                args.Status = items?.Count < 10 ? InfiniteScrollLoadStatus.Empty : InfiniteScrollLoadStatus.Ok;
                dialogUsers.AddRange(items);
            }
        }
    }

    async Task OnCLKLoad(InfiniteScrollLoadEventArgs args)
    {
        // Credential search is scoped by travelMode and clkQuery and uses the same 10-row paging
        // as OnUserLoad.
        var res = await _userApi.GetUserCredentialList(new DtoOrderUserCredentialReq()
        {
            PageNum = pageCLKNum,
            PageSize = 10,
            TravelMode = travelMode,
            SearchKey = clkQuery,
        }
            );
        if (res.Success)
        {
            var items = res.Dto.List?.Select(q =>
                PassengerDtoToModel(q)).ToList();
            pageCLKNum++;
            if (items != null)
            {
                args.Status = items?.Count < 10 ? InfiniteScrollLoadStatus.Empty : InfiniteScrollLoadStatus.Ok;
                dialogCLKs.AddRange(items);
            }
        }
    }

    /// <summary>
    /// UserId comes from Key and CredentialId from Id. Without an InternalUser, names fall back to
    /// empty strings and the organization list is empty, so SelectedOrganization is null.
    /// </summary>
    private ModelFlightPassenger PassengerDtoToModel(DtoOrderUserCredential q)
    {
        return new ModelFlightPassenger()
        {
            UserId = q.Key,
            CredentialId = q.Id,
            EmployeeName = q.InternalUser?.Name ?? "",
            Identity = new Shares.Dtos.DM.Extend.PassengerIdentity()
            {
                Surname = q.Surname,
                GivenName = q.GivenName,
            },
            Mobile = q.Phone ?? "",
            IdType = q.IdType,
            IdNO = q.IdNo,
            Username = q.InternalUser?.UserName ?? "",
            OrganizationList = q.InternalUser?.OrganizationList ?? new List<Shares.Dtos.Client.DtoOrderUser.Organization>(),
            SelectedOrganization = (q.InternalUser?.OrganizationList ?? new List<Shares.Dtos.Client.DtoOrderUser.Organization>()).Where(a => a.IsMain).FirstOrDefault(),
            UserControl = q.InternalUser?.UserControl,
            IsOutUser=q.IsOutUser,

        };
    }

    /// <summary>
    /// Starts a new user search: it clears the results, rewinds to page 1, stores the query text
    /// and issues a fresh Guid so the new search's key differs from the last.
    /// </summary>
    void mUserQuery()
    {
        dialogUsers.Clear();
        pageUserNum = 1;
        tempUserQuery = userQuery;
        queryUserIndexKey = Guid.NewGuid();
    }

    
    /// <summary>
    /// Performs the same reset for the credential list.
    /// </summary>
    void mCLKQuery()
    {
        dialogCLKs.Clear();
        pageCLKNum = 1;
        tempCLKQuery = clkQuery;
        queryCLKIndexKey = Guid.NewGuid();
    }
    


    [Parameter]
    public EventCallback onDone { get; set; }

    /// <summary>
    /// Removes the OnChange handler added in OnInitialized and the navigation handler registered in
    /// OnAfterRender.
    /// </summary>
    public void Dispose()
    {
        this.dialog = false;
        flightState.OnChange -= StateHasChanged;
        registration?.Dispose();

    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Registering on the first render only keeps repeated renders from adding more
            // handlers.
            registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }
    }
    /// <summary>
    /// While the dialog is open, a navigation attempt closes it; if a non-blank token is stored,
    /// the navigation is also cancelled and the user stays on the page. Without a token the
    /// navigation goes ahead.
    /// </summary>
    private ValueTask OnLocationChanging(LocationChangingContext context)
    {
        if (this.dialog)
        {
            this.dialog=false;
            if (!string.IsNullOrWhiteSpace(PreferencesHelper.GetObj<string>(PreferencesConst.TOKEN)))
            {
                context.PreventNavigation();
            }
            this.StateHasChanged();
        }
        return ValueTask.CompletedTask;
    }

    protected override void OnInitialized()
    {
        // Re-renders whenever the shared flight state changes; Dispose removes this handler.
        flightState.OnChange += StateHasChanged;
    }

    [Inject] UserService _userSvc { get; set; }
    [Inject] IPopupService _popSvc { get; set; }

    [Inject] FlightStateContainer flightState { get; set; }

    [Inject] UserApi _userApi { get; set; }
    [Inject] NavigationManager _navManager { get; set; }

    private IDisposable registration;

    private StringNumber tabs;

    private MContainer _userContainer;
    private MContainer _clkContainer;

    private bool dialog;
    private bool dialogSelectedPassengerSheet;
    private bool bottomSheet;


    private Guid queryUserIndexKey;
    private Guid queryCLKIndexKey;

    private ModelUserInfo userInfo;
    private DateOnly _min;
    private DateOnly _max;


   
    /// <summary>
    /// Holds the approval users shown in the bottom sheet; mOpen rebuilds it.
    /// </summary>
    private List<ModelFlightPassenger> sqdPassengers = new List<ModelFlightPassenger>();
    private MTextField<string> refUserQuery;
    private MTextField<string> refCLKQuery;
    
    /// <summary>
    /// Holds the next page number for each of the two infinite scrolls.
    /// </summary>
    private int pageUserNum;
    private int pageCLKNum;
    /// <summary>
    /// Holds the query text captured when each search was last reset.
    /// </summary>
    private string tempUserQuery;
    private string tempCLKQuery;
    
    MInfiniteScroll _mUserInfiniteScroll;
    MInfiniteScroll _mCLKInfiniteScroll;


}
