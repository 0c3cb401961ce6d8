using System.Runtime.InteropServices;

namespace OnlineLibs
{
    //
    // > User Application > onlinelibs c# > OnlineLibs_Bridge c++
    // GLAds: the vendor's own ad network, companion of AdsManager.
    public class GLAds
    {
        // PROTOTYPES //
        [DllImport("OnlineLibsCBridge")] private static extern void TELTENO_GLAds_SetGameLanguage(string isoCode);

        [DllImport("OnlineLibsCBridge")] private static extern int TELTENO_GLAds_GetBannerSize(ref int size_x,
            ref int size_y, int renderWidth, int renderHeight);

        [DllImport("OnlineLibsCBridge")] private static extern void TELTENO_GLAds_OnBackPressed();

        /// <summary>
        /// GLAds has no callbacks of its own to register: its ad events reach the listeners through
        /// AdsManager's callbacks, with AdProvider.GLADS.
        /// </summary>
        internal static void RegisterCallbacks()
        {
        }

        /** set the language of the GLAds screens, as an iso code such as "en" */
        public static void SetGameLanguage(string isoCode)
        {
            TELTENO_GLAds_SetGameLanguage(isoCode);
        }

        /**
     * return the size of the GLAds banner for a render size
     * @param size_x addr of return value
     * @param size_y addr of return value
     *
     * @return status of the request, as AdsManager.GetBannerSize
     */
        public static AdsManager.AdsResult GetBannerSize(ref int size_x, ref int size_y, int renderWidth, int renderHeight)
        {
            return (AdsManager.AdsResult) TELTENO_GLAds_GetBannerSize(ref size_x, ref size_y, renderWidth, renderHeight);
        }

        /** forward the device back key to GLAds, which closes the ad on screen if there is one */
        public static void OnBackPressed()
        {
            TELTENO_GLAds_OnBackPressed();
        }
    }
}
