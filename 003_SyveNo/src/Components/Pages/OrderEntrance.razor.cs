/*
 * Shows a list of order types and limits where the user can navigate while it is shown. The item
 * list is fixed and static. After the first render a location-changing handler is registered with
 * the navigation manager. That handler cancels any navigation whose target is not in a short
 * allow-list. Dispose removes the handler when the page goes away.
 */
using BlazorComponent;
using ClientApi.Basic;
using SyveNo.Libraries;
using SyveNo.Models;
using Masa.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;

namespace SyveNo.Components.Pages
{
    [Authorize]
    [Route("/order-entrance")]
    public partial class OrderEntrance : ComponentBase, IDisposable
    {
        [Inject]
        private NavigationManager navigationManager { get; set; }
        [Inject]
        NavigationManager _navManager { get; set; } = null!;
        [Inject]
        IPopupService _popSvc { get; set; } = null!;

        private StringNumber _selected = "";
        private class Item
        {
            public string Icon { get; set; } = "";
            public string Text { get; set; } = "";
            public string Href { get; set; } = "";
            public bool Disabled { get; set; } = false;

        }
        /// <summary>
        /// Shared by all instances. Only the flight entry is enabled; the hotel and train entries
        /// are marked Disabled.
        /// </summary>
        private static readonly Item[] s_items = new Item[]
        {
             new Item { Icon = "mdi-airplane", Text = "机票订单", Href = "/order-flight/index" ,Disabled=false},
             new Item { Icon = "mdi-bed", Text = "酒店订单", Href = "/orderHotel/Index" ,Disabled=true},
             new Item { Icon = "mdi-train", Text = "火车票订单", Href = "/orderTrain/Index" ,Disabled=true}
        };
        /// <summary>
        /// Holds the location-changing registration so Dispose can remove it. It stays null until
        /// the first render.
        /// </summary>
        private IDisposable? registration;
        protected override Task OnInitializedAsync()
        {
            StatusBarHelper.SetPrimaryBar();
            return base.OnInitializedAsync();
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // Registering only on the first render gives one handler per page instance, not one
            // per re-render.
            if (firstRender)
            {
                registration = _navManager.RegisterLocationChangingHandler(OnLocationChanging);
            }
        }
        private ValueTask OnLocationChanging(LocationChangingContext context)
        {
            // The exact target string is compared with ordinal, case-sensitive equality. So "/Me"
            // or "/me?x=1" would be cancelled, and only these five strings pass.
            if (!new[] { "/", "/login", "/order-entrance", "/me", "/order-flight/index" }.Contains(context.TargetLocation))
            {
                context.PreventNavigation();
            }

            StateHasChanged();
            return ValueTask.CompletedTask;
        }
        public void Dispose()
        {
            // The null check covers a page disposed before its first render, when nothing was
            // registered yet.
            registration?.Dispose();
        }
    }
}
