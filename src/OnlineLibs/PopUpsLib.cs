using System;
using System.Runtime.InteropServices;
using UnityEngine;
using LoopFramework;

namespace OnlineLibs
{
    /// <summary>
    /// Static facade over the native pop-up bridge. Each callback kind holds one registration at a
    /// time, and registering again replaces the previous delegate.
    /// </summary>
    public class PopUpsLib
    {
        // 
        // Public
        //
        public delegate void CallbackDelegate_PopUpsRedirect(string message);

        /// <summary>
        /// Called from native code through the function pointer registered in
        /// RegisterOnPopUpClosedCallback.
        /// </summary>
        public delegate void CallbackDelegate_PopUpClosed(bool isAnimated);

        public delegate void CallbackDelegate_PopUpShown(bool isAnimated);

        /// <summary>
        /// A structure that defines the position and size of the PopUpsView.
        /// </summary>
        [Serializable]
        public class PopUpPosition
        {
            /// <summary>
            /// The space from left (0% - 100%) to where the right border of the PopUpsView.
            /// </summary>
            public float left;

            /// <summary>
            /// The space from left (in pixels) to where the right border of the PopUpsView.
            /// </summary>
            public float leftOffset;

            /// <summary>
            /// The space from right (0% - 100%) to where the left border of the PopUpsView.
            /// </summary>
            public float right;

            /// <summary>
            /// The space from right (in pixels) to where the left border of the PopUpsView.
            /// </summary>
            public float rightOffset;

            /// <summary>
            /// The space from top (0% - 100%) to where the bottom border of the PopUpsView.
            /// </summary>
            public float top;

            /// <summary>
            /// The space from top (in pixels) to where the bottom border of the PopUpsView.
            /// </summary>
            public float topOffset;

            /// <summary>
            /// The space from bottom (0% - 100%) to where the top border of the PopUpsView.
            /// </summary>
            public float bottom;

            /// <summary>
            /// The space from bottom (in pixels) to where the top border of the PopUpsView.
            /// </summary>
            public float bottomOffset;

            /// <summary>
            /// The perspective between the width and the height of the PopUpsView.
            /// </summary>
            public float aspectRatio;

            /// <summary>
            /// If true, whenever we try to change the width of the PopUpsView, the height will change too by the value of the AspectRatio.
            /// </summary>
            public bool keepAspectRatioWidth;

            /// <summary>
            /// If true, whenever we try to change the height of the PopUpsView, the width will change too by the value of the AspectRatio.
            /// </summary>
            public bool keepAspectRatioHeight;

            /// <summary>
            /// JsonUtility writes every public field under its own name, so renaming, adding or
            /// removing a field changes the JSON the native layout receives. Unset fields are sent
            /// as 0 or false.
            /// </summary>
            public PopUpPosition() { }
        }

        /// <summary>
        /// Error codes returned from the PopUps SDK.
        /// </summary>
        public enum PopUpsError
        {
            /// <summary>
            /// Something went wrong.
            /// </summary>
            E_UNDEFINED = -1,

            /// <summary>
            /// All good.
            /// </summary>
            E_SUCCESSFUL,

            /// <summary>
            /// File is not valid.
            /// </summary>
            E_FILE_NOT_VALID,

            /// <summary>
            /// File is still downloading.
            /// </summary>
            E_FILE_DOWNLONDING,

            /// <summary>
            /// Failed to download the HTML resurces of the popup.
            /// </summary>
            E_FILE_DOWNLOND_FAILED,

            /// <summary>
            /// PopUps C# Bridge was not init propeley.
            /// </summary>
            E_BRIDGE_CLASS_NEVER_INIT,

            /// <summary>
            /// Failed to unzip the HTML resurces of the popup.
            /// </summary>
            E_UNZIP_FAILED,

            /// <summary>
            /// Failed to allocate the WebView.
            /// </summary>
            E_FAILED_TO_CREATE_WEBVIEW,

            /// <summary>
            /// Can't show another PopUp if there already another one being presented.
            /// </summary>
            E_POPUP_ALREADY_DISPLAYED,
        }

        // 
        // Private
        //
        private static CallbackDelegate_PopUpsRedirect s_redirectCallback = null;

        /// <summary>
        /// These static fields keep the registered delegates reachable. Native code holds only a
        /// raw function pointer, so without this reference the garbage collector could collect the
        /// delegate and leave that pointer invalid.
        /// </summary>
        private static CallbackDelegate_PopUpClosed s_closedCallback = null;

        private static CallbackDelegate_PopUpShown s_shownCallback = null;
        
        
        /// <summary>
        /// The layout crosses the boundary as JSON text built from PopUpPosition. The integer
        /// result is not read by the wrappers below.
        /// </summary>
        [DllImport("OnlineLibsCBridge")]
        private static extern int TELTENO_PopUpsSetDefaultLayout(string jsonPopUpPosition);

        [DllImport("OnlineLibsCBridge")]
        private static extern int TELTENO_PopUpsSetDefaultAnimatedLayout(string jsonPopUpPosition);
        
        /// <summary>
        /// ShowPopUpsView passes its assetID as the url argument.
        /// </summary>
        [DllImport("OnlineLibsCBridge")]
        private static extern int TELTENO_PopUpsShowPopUpsView(string url, string crmData);

        /// <summary>
        /// Only these three callback setters declare Cdecl. The other imports in this class use the
        /// DllImport default convention.
        /// </summary>
        [DllImport("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TELTENO_PopUps_SetOnRedirectCallback(IntPtr fp);

        [DllImport("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TELTENO_PopUps_SetOnPopUpClosedCallback(IntPtr fp);

        [DllImport("OnlineLibsCBridge", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TELTENO_PopUps_SetOnPopUpShownCallback(IntPtr fp);

        //
        // Static Methods
        //

        /// <summary>
        /// Registers the redirect callback.
        /// </summary>
        /// <param name="deleg">Method to invoke when a redirection is triggerd.</param>
        public static void RegisterOnPopUpRedirectCallback(CallbackDelegate_PopUpsRedirect deleg)
        {
            // Assign the field before taking the function pointer so the same delegate that native
            // code will call stays referenced. A null deleg makes GetFunctionPointerForDelegate
            // throw.
            s_redirectCallback = deleg;
            TELTENO_PopUps_SetOnRedirectCallback(Marshal.GetFunctionPointerForDelegate(s_redirectCallback));
        }

        /// <summary>
        /// Registers the PopUp closed callback.
        /// </summary>
        /// <param name="deleg">Method to invoke when a PopUp disappear animation was executed.</param>
        public static void RegisterOnPopUpClosedCallback(CallbackDelegate_PopUpClosed deleg)
        {
            s_closedCallback = deleg;
            TELTENO_PopUps_SetOnPopUpClosedCallback(Marshal.GetFunctionPointerForDelegate(s_closedCallback));
        }

        /// <summary>
        /// Registers the PopUp shown callback.
        /// </summary>
        /// <param name="deleg">Method to invoke when a PopUp appear animation was executed.</param>
        public static void RegisterOnPopUpShownCallback(CallbackDelegate_PopUpShown deleg)
        {
            s_shownCallback = deleg;
            TELTENO_PopUps_SetOnPopUpShownCallback(Marshal.GetFunctionPointerForDelegate(s_shownCallback));
        }

        /// <summary>
        /// Sets the default layout for the PopUp.
        /// </summary>
        /// <param name="position">The position and size of the PopUpsView.</param>
        public static void SetDefaultLayout(PopUpPosition position)
        {
            TELTENO_PopUpsSetDefaultLayout(JsonUtility.ToJson(position));
        }

        /// <summary>
        /// Sets the default layout for the animated PopUp.
        /// </summary>
        /// <param name="position">The position and size of the PopUpsView.</param>
        public static void SetDefaulAnimatedtLayout(PopUpPosition position)
        {
            TELTENO_PopUpsSetDefaultAnimatedLayout(JsonUtility.ToJson(position));
        }

        /// <summary>
        /// Try to show the PopUp on the screen.
        /// </summary>
        /// <param name="assetID">The ID of the PopUp asset.</param>
        /// <param name="crmData">User's data, saved on the CRM.</param>
        /// <returns>The result code of the request.</returns>
        public static PopUpsError ShowPopUpsView(string assetID, string crmData)
        {
            // The native result is cast without a range check. 0 is E_SUCCESSFUL and -1 is
            // E_UNDEFINED; any code outside -1 to 8 becomes an unnamed PopUpsError.
            return (PopUpsError)TELTENO_PopUpsShowPopUpsView(assetID, crmData);
        }
    }
}
