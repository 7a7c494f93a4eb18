using BlazorComponent;
using ClientApi.Basic;
using ClientApi.Order;
using Commom;
using MiroNex.Order;
using SyveNo.Components.Pages.Flight.Models;
using SyveNo.Components.Shared.Approval;
using SyveNo.Libraries;
using SyveNo.Libraries.Extensions;
using Masa.Blazor;
using Masa.Blazor.Popup;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Shares;
using Shares.Dtos.DM;
using Shares.Enums;
using System.Timers;

namespace SyveNo.Components.Pages.Flight;

[Authorize]
public partial class OrderDetails : ComponentBase, IDisposable
{
    [Inject] ApprovalApi approvalApi { get; set; }
    [Inject] AuthorizeApi _authorizeApi { get; set; }
    [Inject] NavigationManager _navManager { get; set; }
    [Inject] IPopupService _popSvc { get; set; }
    [Inject] OrderApi _orderApi { get; set; }
    [Parameter] public Guid id { get; set; }

    [Inject] IJSRuntime _js { get; set; }

    System.Timers.Timer? timer;
    public DtoFlightTicketApply? currentApply;
    List<Func<bool>> rules = new List<Func<bool>>()
    {
        Rule
    };

    public bool canPay = false;

    public string backType { get; set; } = "back";
    ComApprovalSample? refComApprovalSample;

    public Guid? defaultApplyId { get; set; }

    static bool Rule()
    {
        return false;
    }


    protected override async Task OnInitializedAsync()
    {
        await mGetDto();

        backType = _navManager.QueryString("backType");

        // A malformed defaultApplyId is ignored and leaves defaultApplyId null, so no change or
        // refund apply opens expanded.
        var defaultApplyIdString = _navManager.QueryString("defaultApplyId");

        if (!string.IsNullOrEmpty(defaultApplyIdString))
        {
            try
            {
                defaultApplyId = new Guid(defaultApplyIdString);
            }
            catch
            {

            }

        }

        // The timer only exists when the first load returns a 处理中 order; an order that
        // becomes 处理中 later gets no polling.
        if (model?.HandleType == EnumHandleType.处理中)
        {
            timer = new System.Timers.Timer(5000);//实例化Timer类，设置间隔时间为5000毫秒（5s）；   
            timer.Enabled = true;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(mRefreshState);//到达时间的时候执行事件；   
            timer.Start();//启动定时器  

        }

    }

    protected override void OnInitialized()
    {
        StatusBarHelper.SetPrimaryBar();
        base.OnInitialized();
    }

    async Task mGetDto()
    {
        // The progress circle appears only on the first load; timer refreshes and reloads after an
        // action keep the current page visible instead of covering it.
        if (model == null)
            _popSvc.ShowProgressCircular();

        timer?.Stop();

        try
        {
            var res = await _orderApi.GetOrderDetail(id);

            if (res.Success)
            {
                model = res.Dto?.ToModel();
            }
        }
        finally
        {
            _popSvc.HideProgressCircular();
            // Restarted while the order shown is still 处理中, also after a failed or thrown
            // refresh, so a later tick tries again.
            if (model?.HandleType == EnumHandleType.处理中)
            {
                timer?.Start();
            }
        }



    }

    public ModelFlightOrderDetails? model;

    private bool eye = false;

    /// <summary>
    /// Ticks arrive on a thread-pool thread, so the reload and the re-render run through
    /// InvokeAsync on the renderer, like the page's other reloads.
    /// </summary>
    private void mRefreshState(object source, ElapsedEventArgs e)
    {
        InvokeAsync(async () =>
        {
            // 增量刷新额时候
            if (model?.HandleType == EnumHandleType.处理中)
            {
                // mGetDto stops the timer and only restarts it while the order is still 处理中,
                // so ticks do not pile up during a slow request.
                await mGetDto();
                if (model?.HandleType != EnumHandleType.处理中)
                {
                    timer?.Stop();
                }
            }

            StateHasChanged();
        });
    }

    public async Task CancelOrder()
    {

        var confirm = await _popSvc.ConfirmAsync("取消", "您是否确认取消订单？");
        if (confirm)
        {
            _popSvc.ShowProgressCircular();
            try
            {
                var result = await _orderApi.CancelOrder(new DtoCancelOrderRequest()
                {
                    OrderId = model.Id
                });
                if (result.Success)
                {
                    await mGetDto();
                    await _popSvc.ShowToast(result.Dto ?? "");
                }
            }
            catch
            {
                await _popSvc.ShowToast("取消订单发生错误", AlertTypes.Error);
            }
            finally
            {
                _popSvc.HideProgressCircular();
            }

        }
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Runs after every render because the approval component instance can change when the
        // order state moves to or from 已订座, since the markup holds a separate instance for each
        // case. The approval shown is always the original apply, whose Type is 出票.
        refComApprovalSample?.Init(orderId: model?.Id, applyId: model?.Applys?.FirstOrDefault(q => q.DtoApply?.Type == EnumTicketApplyType.出票)?.DtoApply?.Id);

        if (firstRender)
        {
            registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
        }
    }

    private ValueTask OnLocationChanging(LocationChangingContext context)
    {
        return ValueTask.CompletedTask;
    }


    private IDisposable? registration;

    /// <summary>
    /// The timer must be disposed, or its Elapsed handler keeps reloading after the page has
    /// closed.
    /// </summary>
    public void Dispose()
    {
        timer?.Dispose();
        registration?.Dispose();
    }



}
