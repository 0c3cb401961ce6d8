/*
 * Three public methods, each playing one gacha result UI sound (common, rare or epic) through
 * SoundMgr.
 */
using UnityEngine;

public class GachaResultSound : MonoBehaviour {

    public void PlayGachaResultCommon()
    {
        SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.GACHA_RESULT_COMMON);
    }
    public void PlayGachaResultRare()
    {
        SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.GACHA_RESULT_RARE);
    }
    public void PlayGachaResultEpic()
    {
        SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.GACHA_RESULT_EPIC);
    }
}
