namespace Shares.Dtos.Client
{
    /// <summary>
    /// 可预订出行人的证件（预订时选择出行人用）；Key 为出行人关联键
    /// </summary>
    public class DtoOrderUserCredential : DtoUserCredential
    {
    }
}
