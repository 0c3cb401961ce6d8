/*
 * Declares native OnlineLibsCBridge entry points that save and load game data, either locally or
 * in the cloud, together with three callback delegate types for the cloud calls. Each cloud call
 * takes an IntPtr cb. A caller can get that pointer from the matching delegate with
 * Marshal.GetFunctionPointerForDelegate, as PopUpsLib does, and must keep the delegate referenced
 * while native code may call it.
 */
using System;
using System.Runtime.InteropServices;
using LoopFramework;

namespace OnlineLibs
{
    public class SaveGameManager
    {
        public delegate void CallbackDelegate_GetCloudSaves(int count);
        /// <summary>
        /// Receives the data only as a raw pointer and a byte size, so the handler has to copy the
        /// bytes out itself, for example with Marshal.Copy.
        /// </summary>
        public delegate void CallbackDelegate_LoadFromCloud(IntPtr ptr, int size);
        public delegate void CallbackDelegate_SaveToCloud();

        [DllImport("OnlineLibsCBridge")]
        public static extern int TELTENO_SaveGame(
            string saveFileName,
            string data,
            int dataSize);

        /// <summary>
        /// The native side fills data and dataSize through the refs, and the caller then reads
        /// dataSize bytes starting at data.
        /// </summary>
        [DllImport("OnlineLibsCBridge")]
        public static extern int TELTENO_LoadGame(
            string saveFileName,
            ref IntPtr data,
            ref int dataSize);

        [DllImport("OnlineLibsCBridge")]
        public static extern int TELTENO_SaveGameToCloud(
            string saveFileName,
            string data,
            int dataSize,
            IntPtr cb);

        [DllImport("OnlineLibsCBridge")]
        public static extern int TELTENO_GetCloudSaves(IntPtr cb);

        [DllImport("OnlineLibsCBridge")]
        public static extern int TELTENO_LoadGameFromCloud(int index, string saveFileName, IntPtr cb);
    }
}
