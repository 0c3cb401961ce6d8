/*
 * Tags a game object with the object sound it is meant to use.
 */
using UnityEngine;

public class GameObjectSoundInfo : MonoBehaviour
{
    public SoundDefine.GAMEOBJECT sfx;
}
