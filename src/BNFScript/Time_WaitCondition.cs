/*
 * Adds up frame time and holds once the sum reaches the set number of seconds. A first-run check
 * resets the sum and returns false. Example: with 7 seconds and 0.5 s frames, the 14th check after
 * a reset returns true.
 */
namespace BNFScript {
    using UnityEngine;

    public class Time_WaitCondition : WaitCondition {
        private float _value;

        private float startTime;
        private float countTime;
        public Time_WaitCondition(float time) {
            _value = time;
        }

        public override bool Check(bool isFirstRun, float dt = 0) {
            if (isFirstRun) {
                countTime = 0;
                return false;
            }

            countTime += dt;
            if (countTime >= _value) {
                return true;
            }
            return false;
        }
    }
}
