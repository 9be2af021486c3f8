using System;

namespace AbMediaPlayer2.Helper
{
    public class FrameHelper
    {
        private double fps;
        private TimeSpan duration;
        private double totalFrames;


        /// <summary>
        /// totalFrames is set here but is not read by any method of this class.
        /// </summary>
        public FrameHelper(float FPS, TimeSpan Duration)
        {
            this.fps = FPS;
            this.duration = Duration;
            this.totalFrames = this.duration.TotalSeconds * this.fps;
        }

        /// <summary>
        /// Frames are counted from zero and rounded. For example, 2.5 seconds at 25 fps gives frame
        /// 62 (Math.Round rounds 62.5 to the even neighbour).
        /// </summary>
        public double GetCurrentFrame(TimeSpan currentTime)
        {
            return Math.Round(currentTime.TotalSeconds * this.fps);
        }
    }
}
