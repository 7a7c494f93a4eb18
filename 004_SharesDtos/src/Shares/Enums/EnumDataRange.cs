/*
 * Numbers the data scopes 0 to 3, so the default value 0 is 全部, and each Description attribute
 * repeats its member name.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 数据范围：全部(平台数据)、本人(自己)、本组织(自己下级)、本单位(自己同级)。
    /// </summary>
    public enum EnumDataRange
    {
        [Description("全部")]
        全部 = 0,

        [Description("本人")]
        本人 = 1,

        [Description("本组织")]
        本组织 = 2,

        [Description("本单位")]
        本单位 = 3
    }
}
