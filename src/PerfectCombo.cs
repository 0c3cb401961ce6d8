/*
 * Turns a combo count or a plain number into gold by spawning up to seven lotus objects near a
 * world position. Each lotus flies to a point near the top-left of the screen, and its share of
 * the gold is credited when it arrives. Each call runs its own coroutine with local lists, so
 * several flights can overlap. Gold that does not divide evenly among the lotuses is credited once
 * the last one lands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PerfectCombo : MonoBehaviour {

    readonly float FLY_LOTUS_TIME = 1.5f;
    private readonly float START_RANDOM_OFFSET = 0.35f;
    private readonly Vector2 LOTUS_DESTINATION = new Vector2(0.1f, 0.95f);
    private readonly float LOTUS_DELAY = 0.2f;

    public void ShowCombo(Vector3 pos, int combo) {
        int comboIdx = combo - 1;
        // Combos past the end of the config list use the last entry, e.g. with 5 entries a combo
        // of 9 gives index 8, clamped to 4.
        if (comboIdx >= GameSetting.Instance.comboConfigList.Count - 1) {
            comboIdx = GameSetting.Instance.comboConfigList.Count - 1;
        }
        StartCoroutine(FlyLotusCoroutine(pos, GameSetting.Instance.comboConfigList[comboIdx].gold));
    }

    public void ShowNumber(Vector3 pos, int number){
        StartCoroutine(FlyLotusCoroutine(pos,number));
    }

    public void SetPlus(int combo) {
    }
    IEnumerator FlyLotusCoroutine(Vector3 pos, int gold) {
        List<Lotus> lotuses = new List<Lotus>(5);
        List<Vector3> lotusPos = new List<Vector3>(5);
        List<float> times = new List<float>(5);
        Vector3 basePos = pos;
        int spawnedCount = 0;
        // Starting at the full delay makes the first lotus spawn on the first frame.
        float spawnTimer = LOTUS_DELAY;
        // With gold 10 there are 7 lotuses worth 1 each, and the leftover 3 is credited after the
        // loop. With gold 0 the loop never runs and 0 is credited.
        int maxSpawned = Mathf.Min(gold, 7);
        int remainGold = gold;
        int lotusGold = maxSpawned > 0 ? gold / maxSpawned : 0;
        while (spawnedCount < maxSpawned || lotuses.Count > 0) {
            // The destination is recomputed every frame, so lotuses follow the camera if it moves.
            Camera mainCam = Game.Instance.GameCamera.GetCamera();
            Vector2 screenPos = new Vector2(LOTUS_DESTINATION.x * mainCam.pixelWidth, LOTUS_DESTINATION.y * mainCam.pixelHeight);
            Vector3 des = mainCam.ScreenToWorldPoint(screenPos);
            for (int i = 0; i < lotuses.Count; i++) {
                times[i] += Time.deltaTime;
                // On the last frame the ratio can exceed 1, which SmoothStep clamps.
                lotuses[i].transform.position = SmoothStepCurveX(lotusPos[i], des, times[i] / FLY_LOTUS_TIME);
                if (times[i] >= FLY_LOTUS_TIME) {
                    ProfileMgr.Instance.Inventory.PutGoldToInventory(lotusGold, false, false);
                    ProfileMgr.Instance.ScoreRecorder.IncreaseGold(lotusGold);
                    remainGold -= lotusGold;
                    lotuses[i].Disable();
                    lotuses.RemoveAt(i);
                    times.RemoveAt(i);
                    lotusPos.RemoveAt(i);
                    // The three parallel lists shrink at the same index, and stepping back keeps
                    // the next lotus from being skipped.
                    i--;
                }
            }
            if (spawnedCount < maxSpawned) {
                spawnTimer += Time.deltaTime;
                if (spawnTimer >= LOTUS_DELAY) {
                    Lotus lotus = Game.Instance.ObjectSpawner.GetALotus().GetComponent<Lotus>();
                    lotus.transform.position = basePos + new Vector3(Random.Range(-START_RANDOM_OFFSET, START_RANDOM_OFFSET), Random.Range(0f, START_RANDOM_OFFSET), 0);
                    lotusPos.Add(lotus.transform.position);
                    lotuses.Add(lotus);
                    lotus.Enable();
                    times.Add(0f);
                    // Subtracting instead of resetting carries overshoot into the next interval.
                    spawnTimer -= LOTUS_DELAY;
                    spawnedCount++;
                }
            }
            yield return null;
        }
        ProfileMgr.Instance.Inventory.PutGoldToInventory(remainGold, false, false);
        ProfileMgr.Instance.ScoreRecorder.IncreaseGold(remainGold);
    }
    /// <summary>
    /// Easing x by time squared makes horizontal motion lag vertical, curving the path. At time
    /// 0.5, y is halfway but x is about 16% of the way.
    /// </summary>
    Vector3 SmoothStepCurveX(Vector3 pos, Vector3 des, float time) {
        return new Vector3(Mathf.SmoothStep(pos.x, des.x, time * time), Mathf.SmoothStep(pos.y, des.y, time), pos.z);
    }
    public void SpawnParticle(){
    }

    public void FinishAnimation() {
        // Deactivating the object also stops any fly coroutine still running on it.
        gameObject.SetActive(false);
    }
}
