namespace LoopFramework
{
    /// <summary>
    /// A countdown ticked with the frame delta. It expires once: JustDone is true on the tick it
    /// expires, and it stays expired until Reset.
    /// </summary>
    public class Timer
    {
        private float mDuration;
        private float mTimeLeft;
        private bool mIsDone;
        private bool mJustDone;

        /// <summary>
        /// With start true the timer is due at once, so the first Update expires it. Otherwise
        /// it expires durationSec after creation.
        /// </summary>
        public Timer(float durationSec, bool start)
        {
            mDuration = durationSec;
            mTimeLeft = start ? 0f : durationSec;
            mIsDone = false;
            mJustDone = false;
        }

        public void Update(float dtSec)
        {
            mJustDone = false;
            if (mIsDone)
                return;

            mTimeLeft -= dtSec;
            if (mTimeLeft <= 0f)
            {
                mIsDone = true;
                mJustDone = true;
            }
        }

        public bool JustDone()
        {
            return mJustDone;
        }

        /// <summary>
        /// Restarts the full countdown.
        /// </summary>
        public void Reset()
        {
            mTimeLeft = mDuration;
            mIsDone = false;
            mJustDone = false;
        }

        /// <summary>
        /// The next Update expires the timer, whatever time was left.
        /// </summary>
        public void ForceDone()
        {
            mTimeLeft = 0f;
            mIsDone = false;
        }
    }
}
