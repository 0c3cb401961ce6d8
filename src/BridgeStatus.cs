/*
 * Lists start-up states: zero means initialized, and each failure is its own power-of-two bit, so
 * several failures can be OR'd into one value.
 */
using UnityEngine;
using LoopFramework;

// ERRORCODE only applicable for GAIA Init
public enum BridgeStatus
{ 
	/// <summary>
	/// CREATED equals all twelve failure bits OR'd together, and INITIAL sets one bit above them.
	/// </summary>
	INITIAL = 8191,
	CREATED = 4095,

	INITIALIZED = 0x0000, 
	GAIA_INIT_FAILED = 1, 
	IAP_INIT_FAILED = 2, 
	SOCIAL_INIT_FAILED = 4, 
	HESTIA_INIT_FAILED = 8, 
	ANUBIS_INIT_FAILED = 16, 

	SAVEGAME_INIT_FAILED = 0x0020, 
	OF_INIT_FAILED = 0x0040, 
	IGB_INIT_FAILED = 0x0080, 
	IGP_INIT_FAILED = 0x0100, 
	CHAT_INIT_FAILED = 0x0200,
	CELIB_INIT_FAILED = 0x0400,
	POPUPS_INIT_FAILED = 0x0800
}
