/*
 * Estimates frames per second by counting FramePulse calls over windows of at least one second,
 * timed with a Stopwatch.
 */
using System.Diagnostics;

namespace _FPS
{
    public class FPSMonitor
    {
        private Stopwatch FPS_StopWatch;
        private int PulseCount;
        private double CurrentFPS;

        public FPSMonitor()
        {
            FPS_StopWatch = new Stopwatch();
            this.Reset();
        }

        /// <summary>
        /// Starts a new timing window; FPS reads 0 until that window has ended.
        /// </summary>
        public void Reset()
        {
            this.FPS_StopWatch.Reset();
            this.FPS_StopWatch.Start();
            this.PulseCount = 0;
            this.CurrentFPS = 0;
        }

        public void FramePulse()
        {
            long ElapsedMilliseconds = this.FPS_StopWatch.ElapsedMilliseconds;
            if (ElapsedMilliseconds >= 1000)
            {
                this.FPS_StopWatch.Reset();
                this.FPS_StopWatch.Start();

                // The count is scaled by the real elapsed time, not exactly 1000 ms; for example,
                // 59 pulses over 1003 ms gives about 58.8.
                this.CurrentFPS = (this.PulseCount * 1000d) / ElapsedMilliseconds;
                this.PulseCount = 0;
            }
            else
            {
                this.PulseCount++;
            }
        }//VOID FramePulse()

        public double FPS
        {
            get { return this.CurrentFPS; }
        }


}//END CLASS FPSMonitor

}//END NAMESPACE _FPS
