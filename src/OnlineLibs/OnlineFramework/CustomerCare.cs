/*
 * Gets a customer-care link from the native OnlineLibsCBridge library, chosen by the ban flag, and
 * returns it as a managed string.
 */
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using LoopFramework;

namespace OnlineLibs.OnlineFramework
{
    class CustomerCare
    {
        [DllImport("OnlineLibsCBridge")]
        private static extern void TELTENO_GetCustomerCareLink(
            bool userIsBanned,
            StringBuilder result);

        public static string GetCustomerCareLink(bool userIsBanned)
        {
            LoopFramework.Utility.Log("OnlineFramework: In function GetCustomerCareLink from OF api.");
            // The native call writes into this buffer, which has a capacity of 512 characters, and
            // the result is read back after it returns.
            StringBuilder str = new StringBuilder(512);

            TELTENO_GetCustomerCareLink(userIsBanned, str);
            return str.ToString();
        }
    }
}
