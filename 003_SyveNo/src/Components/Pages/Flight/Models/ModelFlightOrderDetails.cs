/*
 * Converts a DtoClientOrderDetail into a nested view model for a flight order detail page. ToModel
 * copies the order-level fields, then builds one apply entry per ticket apply, oldest first, or a
 * single synthetic issue apply when the order has none. For each apply it picks the tickets whose
 * Ids the apply lists, groups the matching flight trips into numbered routes and trips, and lists
 * the passengers holding those tickets with each ticket's fees and travel record. The nested route
 * class also carries per-route UI state in RuleTab and RuleBottomSheet.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using BlazorComponent;
using Shares;
using Shares.Dtos.DM;
using Masa.Blazor.Presets;
using static Shares.Dtos.DM.DtoClientOrderDetail;
using Shares.Enums;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SyveNo.Components.Pages.Flight.Models;

public class ModelFlightOrderDetails
{
    public Guid Id { get; set; }
    public string OrderNo { get; set; } = "";
    public string OwnerCode { get; set; } = "";
    public string OwnerName { get; set; } = "";
    public string ContactName { get; set; } = "";
    public string ContactMobile { get; set; } = "";
    public string ContactEmail { get; set; } = "";
    public decimal TotalAmount { get; set; }
    public string CreateTime { get; set; } = "";
    public string FlightTicketApplyTypeName { get; set; } = "";
    public EnumHandleType HandleType { get; set; }
    public EnumPaidState PaidState { get; set; }
    public EnumTravelMode TravelMode { get; set; }
    public EnumOrderState State { get; set; }
    /// <summary>
    /// True when HandleType is 已出票 or 需支付, or when State is 已取消 or 已作废; every other combination
    /// returns false.
    /// </summary>
    public bool IsShowFooter
    {
        get
        {
            if(HandleType == EnumHandleType.已出票 
                || HandleType == EnumHandleType.需支付 
                || State == EnumOrderState.已取消 
                || State == EnumOrderState.已作废)
                return true;

            return false;
        }
    }
    public List<ModelFlightOrderDetailsApply> Applys { get; set; } = new List<ModelFlightOrderDetailsApply>();
    /// <summary>
    /// ToModel sets this from the states of all tickets on the order, not from the ticket applies.
    /// </summary>
    public bool IsShowExchangeAndRefundButton { get; set; }
    public class ModelFlightOrderDetailsApply
    {
        /// <summary>
        /// 是否为提前出票状态，允许更改行程
        /// </summary>
        public bool IsIssuePre
        {
            // When true, ToModel attaches every flight trip of the order to this apply instead of
            // only the trips keyed by the apply's tickets.
            get
            {
                if (DtoApply is null || DtoApply?.Id is null)
                    return true;
                return false;
            }
        }
        public DtoFlightTicketApply? DtoApply { get; set; }
        public List<ModelFlightOrderDetailsRoute> FlightRoutes { get; set; } = new List<ModelFlightOrderDetailsRoute>();
        public List<ModelFlightOrderDetailsPassenger> Passengers { get; set; } = new List<ModelFlightOrderDetailsPassenger>();

        public class ModelFlightOrderDetailsRoute
        {
            /// <summary>
            /// 1-based position of the route within its apply, assigned by ToModel in the order the
            /// trips are listed.
            /// </summary>
            public int RouteIndex { get; set; }
            public StringNumber RuleTab { get; set; } = 1;
            public bool RuleBottomSheet { get; set; }
            public List<ModelFlightOrderDetailsFlightTrip> FlightTrips { get; set; } = new List<ModelFlightOrderDetailsFlightTrip>();
            public class ModelFlightOrderDetailsFlightTrip
            {
                /// <summary>
                /// 1-based position within its route; ToModel restarts the count at 1 for each new
                /// route.
                /// </summary>
                public int TripIndex { get; set; }
                public DtoClientOrderFlightTrip DtoFlightTrip { get; set; } = new DtoClientOrderFlightTrip();
            }
        }
        public class ModelFlightOrderDetailsPassenger
        {
            /// <summary>
            /// 1-based passenger number; the count restarts at 1 for each apply.
            /// </summary>
            public int Index { get; set; }
            public DtoClientOrderPassenger DtoPassenger { get; set; } = new DtoClientOrderPassenger();
            public List<ModelFlightOrderDetailsTicket> Tickets { get; set; } = new List<ModelFlightOrderDetailsTicket>();

            public class ModelFlightOrderDetailsTicket
            {
                public DtoClientOrderFlightTicket DtoTicket { get; set; } = new DtoClientOrderFlightTicket();
                /// <summary>
                /// Every fee whose Key equals this ticket's Id; empty when none match.
                /// </summary>
                public List<DtoClientOrderFee> DtoFees { get; set; } = new List<DtoClientOrderFee>();
                /// <summary>
                /// First travel record whose Key equals this ticket's Id, or null when none
                /// matches.
                /// </summary>
                public DtoClientOrderTravel? DtoTravel { get; set; }
            }
        }
    }
}
public static class ModelFlightOrderDetailsExt
{
    public static ModelFlightOrderDetails ToModel(this DtoClientOrderDetail dto)
    {
        ModelFlightOrderDetails model = new ModelFlightOrderDetails();
        model.Id = dto.Id;
        // A missing ContactExtended or NumberExtended leaves the contact and owner fields as empty
        // strings rather than null.
        model.ContactEmail = dto.ContactExtended?.Email ?? "";
        model.ContactMobile = dto.ContactExtended?.Mobile ?? "";
        model.ContactName = dto.ContactExtended?.Name ?? "";
        model.HandleType = dto.HandleType;
        // True when at least one ticket is in the 已改签 or 已出票 state.
        model.IsShowExchangeAndRefundButton = dto.FlightTickets.Any(q => q.State == EnumOrderFlightTicketState.已改签 || q.State == EnumOrderFlightTicketState.已出票);
        model.OrderNo = dto.OrderNo;
        model.OwnerCode = dto.NumberExtended?.OwnerCode ?? "";
        model.OwnerName = dto.NumberExtended?.OwnerName ?? "";
        model.PaidState = dto.PaidState;
        model.State = dto.State;
        model.TotalAmount = dto.TotalAmount;
        model.TravelMode = dto.TravelMode;
        // Converts to the local time zone and keeps only month, day, hour and minute, so the year
        // is dropped.
        model.CreateTime = dto.CreateTime.LocalDateTime.ToString("MM-dd HH:mm");
        model.FlightTicketApplyTypeName = dto.FlightTicketApplyTypeName;

        // 机票申请
        if(dto.FlightTicketApplies == null || dto.FlightTicketApplies.Count == 0)
        {
            // 之前的数据没有机票申请记录
            var applyModel = new ModelFlightOrderDetails.ModelFlightOrderDetailsApply();
            // The synthetic apply lists every ticket on the order and is typed 出票; no Id is set on
            // it.
            applyModel.DtoApply = new DtoFlightTicketApply() { TicketIds = dto.FlightTickets.Select(ticket => ticket.Id).ToList(), Type = EnumTicketApplyType.出票 };
            model.Applys.Add(applyModel);
        }
        else
        {
            // Ordering by CreateTime puts the applies oldest first.
            foreach (var apply in dto.FlightTicketApplies.OrderBy(q => q.CreateTime))
            {
                model.Applys.Add(new ModelFlightOrderDetails.ModelFlightOrderDetailsApply() { DtoApply = apply });
            }
        }

        // Each apply is filled on its own, so a trip or passenger appears under every apply whose
        // tickets reference it.
        foreach (var modelApply in model.Applys)
        {
            // 获取机票申请对应的机票，用于后续。由于后续操作在循环中不方便，现在提前循环获取
            var applyTickets = dto.FlightTickets.Where(ticket => modelApply.DtoApply.TicketIds.Contains(ticket.Id)).ToList();

            // 获取机票申请对应的机票键值,用于后续
            var ticketKeys = applyTickets.Select(ticket => ticket.Key).ToList();

            // 获取机票申请对应的行程及索引,用于后续
            int tripIndex = 1, routeIndex = 1;
            // Carries the previous trip's connection flag into the next iteration: while true, the
            // next trip joins the current route instead of opening a new one. Any non-null
            // IsSameTransitAirport on a trip sets it.
            bool isSameTransit = false;// 是前一行程是否为当前行程的联程航班
            // Example: trips A (IsSameTransitAirport set), B and C (both null) give route 1 with A
            // as trip 1 and B as trip 2, then route 2 with C as trip 1. Route numbers count only
            // the trips that pass this apply's filter.
            foreach (var trip in dto.FlightTrips.Where(trip => modelApply.IsIssuePre || ticketKeys.Contains(trip.Key)).ToList())
            {
                //是前一行程是否为当前行程的联程航班
                if (!isSameTransit)
                {
                    modelApply.FlightRoutes.Add(new()
                    {
                        RouteIndex = routeIndex++
                    });
                    // Restarting here makes trip numbers begin at 1 in every route.
                    tripIndex = 1;
                }

                // The last route always exists here, because the first iteration starts with
                // isSameTransit false and so opens a route.
                modelApply.FlightRoutes[modelApply.FlightRoutes.Count - 1].FlightTrips.Add(new()
                {
                    TripIndex = tripIndex++,
                    DtoFlightTrip = trip,
                });

                // 重新设置变量
                if (trip.Extended?.IsSameTransitAirport is null)
                    isSameTransit = false;
                else
                    isSameTransit = true;
            }

            // 获取机票申请对应的乘机人Ids
            var applyPassengerIds = applyTickets.Select(ticket => ticket.PassengerId).ToList();

            // 获取机票申请对应的乘机人及之下机票
            int index = 1;
            // Passengers keep the order of dto.Passengers, and a passenger with no ticket in this
            // apply is left out. A passenger holding several tickets in the apply is still added
            // once, because the filter runs over dto.Passengers.
            dto.Passengers.Where(passenger => applyPassengerIds.Contains(passenger.Id)).ToList()
                .ForEach(dtoPassenger =>
                {
                    // Tickets are matched by PassengerId against this apply's tickets only, so the
                    // passenger's tickets from other applies are not shown under this entry.
                    modelApply.Passengers.Add(new()
                    {
                        DtoPassenger = dtoPassenger,
                        Index = index++,
                        // 获取当前机票申请下乘机人对应的机票
                        Tickets = applyTickets.Where(ticket => ticket.PassengerId == dtoPassenger.Id)
                        .Select(dtoTicket => new ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsPassenger.ModelFlightOrderDetailsTicket()
                        {
                            DtoTicket = dtoTicket,
                            // 获取当前机票的费用
                            DtoFees = dto.Fees.Where(fee => fee.Key == dtoTicket.Id).ToList(),
                            // 获取当前机票对应的客票
                            DtoTravel = dto.Travels.Where(travel => travel.Key == dtoTicket.Id).FirstOrDefault()
                        }).ToList()
                    });
                });
        }

        return model;
    }
}
