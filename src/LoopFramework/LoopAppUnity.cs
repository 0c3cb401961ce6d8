/*
 * Runs LoopWrapper from Unity's frame loop as a MonoSingleton. Boot starts the wrapper and sets
 * the tick period. Update counts down unscaled time and calls LoopWrapper.Update at most once per
 * frame. Quit and pause events pass straight through.
 */
using LoopFramework;
using UnityEngine;

namespace LoopFramework
{
    internal class LoopAppUnity : MonoSingleton<LoopAppUnity>
    {
        #region Properties
        public float UpdatePeriodSec { get; set; }
        #endregion

        #region Fields
        private float mUpdateTimer;
        #endregion

		#region Public methods
		public void Boot(float updatePeriodSec = 0.05f)
        {
            Singleton<LoopWrapper>.Instance.Start();
            UpdatePeriodSec = updatePeriodSec;
            mUpdateTimer = 0f;
        }
        #endregion

        #region MonoBehaviourMethods

		void Update()
		{
            // Unscaled time keeps ticks going while Time.timeScale is 0. With the 0.05 default at
            // 60 fps, a tick fires about every third or fourth frame and passes the period, not
            // the measured time.
            mUpdateTimer -= Time.unscaledDeltaTime;
            if (mUpdateTimer <= 0.0f)
			{
                Singleton<LoopWrapper>.Instance.Update(UpdatePeriodSec);
                mUpdateTimer = UpdatePeriodSec;
            }
		}

		private void OnApplicationQuit()
		{
			Singleton<LoopWrapper>.Instance.OnApplicationQuit();
		}

		private void OnApplicationPause(bool pause)
		{
			Singleton<LoopWrapper>.Instance.OnApplicationPause(pause);
		}
		#endregion
	}
}
