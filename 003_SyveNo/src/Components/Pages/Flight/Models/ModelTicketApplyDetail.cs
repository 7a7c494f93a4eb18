/*
 * Plain data model for the detail of one ticket apply. It holds identifiers, amounts, type, state
 * and payment values with their display names, approval data and attachments. Its routes and
 * passengers use the nested types from ModelFlightOrderDetails.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Shares;
using Shares.Dtos;
using Shares.Dtos.DM;
using Masa.Blazor.Presets;
using Shares.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SyveNo.Components.Pages.Flight.Models;

public class ModelTicketApplyDetail
{
    public Guid Id { get; set; }
    public Guid OrderId { get; set; }
    public string ApplyNo { get; set; } = "";
    public string OrderNo { get; set; } = "";
    public decimal Amount { get; set; }
    public decimal PaidAmount { get; set; }
    public string TypeName { get; set; } = "";
    public string StateName { get; set; } = "";
    public string PaidStateName { get; set; } = "";
    public bool? Payable { get; set; }
    public EnumHandleType HandleType { get; set; }
    /// <summary>
    /// A separate settable value; nothing here derives it from Amount and PaidAmount.
    /// </summary>
    public decimal UnpaidAmount { get; set; }
    public bool? IsVoluntary { get; set; }
    public EnumTicketApplyType Type { get; set; }
    public Guid? OwnerId { get; set; }
    public string? OwnerName { get; set; }
    public DateTimeOffset ApplyTime { get; set; }
    public DateTimeOffset? ProcessedTime { get; set; }
    public EnumTicketApplyState State { get; set; }
    public EnumPaidState PaidState { get; set; }
    public EnumApproveType? ApproveType { get; set; }
    public string? Message { get; set; }
    public string? Reason { get; set; }
    public IList<DtoFile>? Attachments { get; set; }
    /// <summary>
    /// Reuses the order-detail route type, so each route carries a RouteIndex, its own RuleTab and
    /// RuleBottomSheet state, and indexed trips wrapping DtoClientOrderFlightTrip.
    /// </summary>
    public List<ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsRoute> FlightRoutes { get; set; } = new List<ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsRoute>();
    /// <summary>
    /// Passengers use the order-detail shape, each with its tickets, their fees and an optional
    /// travel record.
    /// </summary>
    public List<ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsPassenger> Passengers { get; set; } = new List<ModelFlightOrderDetails.ModelFlightOrderDetailsApply.ModelFlightOrderDetailsPassenger>();
}
