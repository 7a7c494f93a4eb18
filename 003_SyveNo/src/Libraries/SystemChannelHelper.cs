using Shares.Enums;

namespace SyveNo.Libraries
{
    public static class SystemChannelHelper
    {
        /// <summary>
        /// The channel an order is booked through: the Android app, otherwise the website.
        /// </summary>
        public static EnumOrderChannel GetChannel()
        {
            return DeviceInfo.Current.Platform == DevicePlatform.Android ? EnumOrderChannel.安卓 : EnumOrderChannel.网站;
        }
    }
}
