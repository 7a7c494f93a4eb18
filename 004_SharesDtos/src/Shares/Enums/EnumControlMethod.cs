/*
 * Numbers the over-policy handling modes 0 to 2; the Description of 需审批 is longer than its member
 * name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 超标管控方式。
    /// </summary>
    public enum EnumControlMethod
    {
        [Description("仅提醒")]
        仅提醒 = 0,

        [Description("不允许预订")]
        不允许预订 = 1,

        [Description("超标需审批")]
        需审批 = 2
    }
}
