/*
 * Sets the ID document types: 0 is the identity card and the default, and 1 is the passport.
 */
using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 证件类型。
    /// </summary>
    public enum EnumIDType
    {
        [Description("身份证")]
        身份证 = 0,

        [Description("护照")]
        护照 = 1
    }
}
