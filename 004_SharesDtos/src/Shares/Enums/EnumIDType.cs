using System.ComponentModel;

namespace Shares.Enums
{
    /// <summary>
    /// 证件类型；Default（0）为身份证。
    /// Aliases share the value of the name above them; ToString gives the first (Chinese) name.
    /// </summary>
    public enum EnumIDType
    {
        [Description("身份证")]
        身份证 = 0,
        Default = 身份证,
        IdCard = 身份证,
        IDentity = 身份证,
        NationIDCard = 身份证,
        Sfz = 身份证,
        居民身份证 = 身份证,
        HKMOPermit = 身份证,

        [Description("护照")]
        护照 = 1,
        Passport = 护照
    }
}
