/*
 * Opens the device dialer with the service number, and does nothing on a device that has no
 * dialer.
 */
namespace SyveNo.Libraries
{
    public static class PhoneHelper
    {
        /// <summary>
        /// 客服电话
        /// </summary>
        public const string ServicePhone = "4000000000";

        public static void Call()
        {
            if (PhoneDialer.Default.IsSupported)
                PhoneDialer.Default.Open(ServicePhone);
        }
    }
}
