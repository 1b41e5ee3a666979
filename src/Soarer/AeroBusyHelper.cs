using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Soarer
{
    /// <summary>
    /// Shows the busy animation in an Image while IsAeroBusy is true, by stepping through the
    /// frames under Resources/AeroBusy on a timer. Turning it off only stops the animation; the
    /// caller puts its own picture back.
    /// </summary>
    public class AeroBusyHelper
    {
        private const int FrameCount = 8;

        private readonly Image Image;
        private readonly BitmapImage[] Frames;
        private readonly DispatcherTimer Timer;
        private int FrameIndex;

        public AeroBusyHelper(Image image)
        {
            this.Image = image;
            this.Frames = Enumerable.Range(0, FrameCount).Select(i => ResourceHelper.GetResource("AeroBusy/busy" + i + ".png")).ToArray();
            this.Timer = new DispatcherTimer(DispatcherPriority.Render, image.Dispatcher);
            this.Timer.Interval = TimeSpan.FromMilliseconds(60);
            this.Timer.Tick += delegate(object sender, EventArgs e)
            {
                this.FrameIndex = (this.FrameIndex + 1) % FrameCount;
                this.Image.Source = this.Frames[this.FrameIndex];
            };
        }

        public bool IsAeroBusy
        {
            get { return this.Timer.IsEnabled; }
            set
            {
                // Setting the current state again changes nothing, so a running animation does
                // not restart from its first frame.
                if (value == this.Timer.IsEnabled)
                {
                    return;
                }
                if (value)
                {
                    // The frames are shown at their own size, not stretched to the image box.
                    this.FrameIndex = 0;
                    this.Image.Stretch = Stretch.None;
                    this.Image.Source = this.Frames[0];
                    this.Timer.Start();
                }
                else
                {
                    this.Timer.Stop();
                }
            }
        }
    }
}
