/*
 * Names the order to cancel by its ID, the request's only field.
 */
using Shares.Enums;
using System;

namespace Shares.Dtos.DM;

public class DtoCancelOrderRequest
{
    public Guid OrderId { get; set; } 
}
