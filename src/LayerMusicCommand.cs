/*
 * Commands for a music layer: none, fade in or fade out.
 */
using UnityEngine;

internal enum LayerMusicCommand {NONE, FADE_IN, FADE_OUT}
