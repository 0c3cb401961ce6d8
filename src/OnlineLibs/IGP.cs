/*
 * Declares one parameterless native call, TELTENO_LaunchIGP, with no wrapper.
 */
using UnityEngine;
using System.Runtime.InteropServices;
namespace OnlineLibs{
	public class IGP {
		[DllImport ("OnlineLibsCBridge")]
		public static extern void TELTENO_LaunchIGP();
	}
}
