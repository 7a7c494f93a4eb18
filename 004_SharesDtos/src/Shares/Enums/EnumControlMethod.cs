using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 超标管控方式。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumControlMethod
    {
        [Description("仅提醒")]
        仅提醒 = 0,
        提示 = 仅提醒,
        提醒 = 仅提醒,

        [Description("不允许预订")]
        不允许预订 = 1,
        NoBookingAllowed = 不允许预订,
        RestraintNotAllow = 不允许预订,
        提示不成功超标 = 不允许预订,

        [Description("超标需审批")]
        需审批 = 2,
        ApprovalRequired = 需审批,
        Inhibit = 需审批,
        BusinessTrip = 需审批,
        提示成功不超标 = 需审批
    }
}
