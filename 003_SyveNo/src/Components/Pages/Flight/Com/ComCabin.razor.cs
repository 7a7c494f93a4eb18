/*
 * Renders one fare row of a flight result: the rounded price, chips for the cabins and discount, a
 * rules area, and a book or reschedule button inside a badge. Before each render, OnParametersSet
 * sorts the fare's over-standard entries into OverStandardType, and BuildRenderTree reads that
 * value to choose the badge and the button classes. Clicks are passed up to the parent through
 * three callbacks: the centre area goes to OnClickShowRules, the button to OnClickBookButton, and
 * the badge sends fare.OverStandards to ShowOverStandardItems. IsBookOperate picks between
 * TotalAmount with a 预订 label and ExchangeAmount with a 改期 label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Shares.Dtos.DM;
using Shares.Enums;

namespace SyveNo.Components.Pages.Flight.Com;

[Authorize]
public class ComCabin : ComponentBase
{
    /// <summary>
    /// When null, the row renders nothing and OnParametersSet leaves OverStandardType null.
    /// </summary>
    [Parameter] public ModelFlightRouteFare? fare{ get; set; }

    /// <summary>
    /// 点击舱位整体区域(打开规则)
    /// </summary>
    [Parameter]
    public EventCallback<MouseEventArgs> OnClickShowRules { get; set; }

    /// <summary>
    /// 点击预订或改期按钮
    /// </summary>
    [Parameter]
    public EventCallback<MouseEventArgs> OnClickBookButton { get; set; }

    /// <summary>
    /// 显示超标内容
    /// </summary>
    [Parameter]
    public EventCallback<List<DtoFlightRouteRet.DtoFlightRouteFare.OverStandardItem>> ShowOverStandardItems
    {
        get;
        set;
    }

    /// <summary>
    /// 超标标识.1=超标可预订,2=超标不可预订
    /// </summary>
    public EnumOverStandardType? OverStandardType { get; set; }

    /// <summary>
    /// Runs before each render, so OverStandardType always matches the current fare.
    /// </summary>
    protected override void OnParametersSet()
    {
        // With no over-standard entries the type is null, so no badge is shown and the button gets
        // no over-standard class.
        if(fare?.OverStandards == null || fare.OverStandards.Count == 0)
        {
            OverStandardType = null;
            return;
        }
        // Counts distinct passengers (by PassengerRph) who have at least one entry whose Method is
        // 需审批 or 不允许预订, not the total number of entries.
        var blockedPassengerCount = fare.OverStandards.GroupBy(q => q.PassengerRph).Where(t => {
            return t.Any(q => q.Method == EnumControlMethod.需审批 || q.Method == EnumControlMethod.不允许预订);
        }).Count();
        // Example: PassengerCount 2, where passenger 1 has a 需审批 entry and passenger 2 only has
        // entries with other methods, gives a count of 1 and so 超标可预订. If both passengers are
        // blocked, the result is 超标不可预订. When PassengerCount is 0, any non-empty list ends as
        // 超标可预订.
        if (fare.PassengerCount > 0 && blockedPassengerCount >= fare.PassengerCount)
        {//不够人数
            OverStandardType = EnumOverStandardType.超标不可预订;
            return;
        }
        OverStandardType = EnumOverStandardType.超标可预订;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // OverStandardsHide hides the whole row, not just the badge.
        if (fare == null || fare.OverStandardsHide)
        {
            return;
        }

        // The integer passed to each builder call is a Blazor sequence number used when diffing
        // renders. Each one must stay fixed to its place in the code and must not be reused for a
        // different call.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "oneCabin");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "priceAndTags");
        builder.AddMarkupContent(4, "<div class=\"tag\"></div>\r\n      ");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "price");
        builder.OpenElement(7, "div");
        builder.AddMarkupContent(8, "<i class=\"yuan\">￥</i>");
        // Both fields are rounded to whole units with Math.Round's default to-even midpoint rule,
        // so 1234.5 shows as 1234.
        if (IsBookOperate)
        {
            builder.AddContent(9, Math.Round(fare.TotalAmount, 0));
        }
        else
        {
            builder.AddContent(10, Math.Round(fare.ExchangeAmount, 0));
        }
        builder.CloseElement();
        builder.AddMarkupContent(11, "\r\n                \r\n          <div></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(12, "\r\n          ");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "cabinCenter");
        // This click area covers the cabin chips and the rule text together.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickShowRules));
        builder.OpenElement(16, "div");
        builder.OpenElement(17, "div");

        builder.OpenComponent<MChip>(18);
        builder.AddComponentParameter(19, "Class", "pa-1");
        builder.AddComponentParameter(20, "XSmall", true);
        builder.AddComponentParameter(21, "Outlined", true);
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(chip =>
        {
            // Each fare basis adds a name and code pair, and pairs after the first are joined by
            // "+". For two segments this gives "name code + name code".
            for (int i = 0; i < fare.FareBasises.Count; i++)
            {
                if (i > 0)
                {
                    chip.AddMarkupContent(23, "<span class=\"mx-1\">+</span>");
                }
                chip.OpenElement(24, "span");
                chip.AddContent(25, fare.FareBasises[i].CabinLevelName);
                chip.CloseElement();
                chip.AddMarkupContent(26, "\r\n                            ");
                chip.OpenElement(27, "span");
                chip.AddContent(28, fare.FareBasises[i].CabinCode);
                chip.CloseElement();
            }
            chip.OpenElement(29, "span");
            chip.AddAttribute(30, "class", "ml-1");
            chip.AddContent(31, "/ ");
            // A MaxDiscount of exactly 10 shows 全价. Any other value shows its number followed by
            // 折, so 8.5 shows as "8.5折".
            chip.AddContent(32, fare.MaxDiscount == 10m ? "全价" : fare.MaxDiscount.ToString() + "折");
            chip.CloseElement();
        }));
        builder.CloseComponent();

        // The 协 chip is added only for fares where IsAgreemnt is true.
        if (fare.IsAgreemnt)
        {
            builder.OpenComponent<MChip>(33);
            builder.AddComponentParameter(34, "Class", "pa-1 ml-1");
            builder.AddComponentParameter(35, "Color", "success");
            builder.AddComponentParameter(36, "Style", fare.IsAgreemnt ? "background:#E8F5E9!important;color:#4CAF50!important;border:1px solid #4CAF50;border-width: thin;border-style: solid;" : "");
            builder.AddComponentParameter(37, "XSmall", true);
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(chip =>
            {
                chip.AddContent(39, fare.IsAgreemnt ? "协" : "");
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.AddMarkupContent(40, "\r\n              ");
        builder.AddMarkupContent(41, "<div class=\"rule\">行李规则 退改规则 ></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(42, "\r\n      ");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "bookButtonBox");
        // This is the smallest CabinQuantity across all fare basises. FareBasises must not be
        // empty here, because Min throws on an empty sequence of uint.
        uint quantity = fare.FareBasises.Min(q => q.CabinQuantity);

        builder.OpenComponent<MBadge>(45);
        builder.AddComponentParameter(46, "OverLap", true);
        builder.AddComponentParameter(47, "Avatar", true);
        builder.AddComponentParameter(48, "Color", "white");
        // The badge is visible only when OverStandardType holds one of the two values.
        builder.AddComponentParameter(49, "Value",
            OverStandardType == EnumOverStandardType.超标可预订 || OverStandardType == EnumOverStandardType.超标不可预订);
        // The two branches differ only in the CSS class (ovsc or ovsn). Both send
        // fare.OverStandards to the parent when clicked.
        builder.AddAttribute(50, "BadgeContent", (RenderFragment)(badge =>
        {
            if (OverStandardType == EnumOverStandardType.超标可预订)
            {
                badge.OpenElement(51, "div");
                badge.AddAttribute(52, "class", "ov ovsc");
                badge.AddAttribute(53, "style", "cursor:pointer");
                badge.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowOverStandardItems.InvokeAsync(fare.OverStandards)));
                badge.AddMarkupContent(55, "超");
                badge.CloseElement();
            }
            if (OverStandardType == EnumOverStandardType.超标不可预订)
            {
                badge.OpenElement(56, "div");
                badge.AddAttribute(57, "class", "ov ovsn");
                badge.AddAttribute(58, "style", "cursor:pointer");
                badge.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowOverStandardItems.InvokeAsync(fare.OverStandards)));
                badge.AddMarkupContent(60, "超");
                badge.CloseElement();
            }
        }));
        builder.AddAttribute(61, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(62, "div");
            // Example: with 超标可预订 the class is "btnBookFlight overStandardCanBook  ". With a null
            // type only btnBookFlight remains, padded with spaces.
            content.AddAttribute(63, "class", "btnBookFlight "
                + (OverStandardType == EnumOverStandardType.超标可预订 ? "overStandardCanBook" : "")
                + "  "
                + (OverStandardType == EnumOverStandardType.超标不可预订 ? "overStandardCanNotBook" : ""));
            content.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickBookButton));
            if (IsBookOperate)
            {
                content.AddMarkupContent(65, "<div>预订</div>");
            }
            else
            {
                content.AddMarkupContent(66, "<div>改期</div>");
            }
            // Remaining seats are shown only when below 10; a quantity of 3 shows as 剩3.
            if (quantity < 10u)
            {
                content.OpenElement(67, "div");
                content.AddAttribute(68, "class", "bookRemain");
                content.AddMarkupContent(69, "剩");
                content.AddContent(70, quantity);
                content.CloseElement();
            }
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    [Inject] private Masa.Blazor.IPopupService _popSvc { get; set; }
   
    
    /// <summary>
    /// Defaults to booking mode. Setting it to false switches both the price and the button label
    /// to reschedule.
    /// </summary>
    [Parameter] public bool IsBookOperate { get; set; } = true;

    /// <summary>
    /// 超标类型
    /// </summary>
    public enum EnumOverStandardType
    {
        超标可预订 = 1,
        超标不可预订 = 2
    }
}
