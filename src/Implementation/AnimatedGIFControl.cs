/*
 * Plays an animated GIF from the application's images resources inside an Image. StartAnimate
 * builds the pack Uri from the shared static bitmapstatus, decodes every frame, shows frame 0 and
 * starts a 100 ms timer. Each tick advances to the next frame and wraps to the first. StopAnimate
 * only halts the timer and keeps the current frame on screen, so bitmapstatus must be set before
 * each StartAnimate.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace drasara.Implementation
{
    /// <summary>
    /// An Image that plays the frames of images\NAME.gif, where NAME is bitmapstatus.
    /// </summary>
    public class AnimatedGIFControl : Image
    {
        public static string bitmapstatus = "";
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private GifBitmapDecoder decoder;
        private int frame;

        public AnimatedGIFControl()
        {
            timer.Tick += delegate
            {
                // The tick needs the decoder that StartAnimate sets. With 4 frames the index runs
                // 1, 2, 3, 0, 1 and so on.
                frame = (frame + 1) % decoder.Frames.Count;
                Source = decoder.Frames[frame];
            };
        }

        public void StartAnimate()
        {
            decoder = new GifBitmapDecoder(new Uri("pack://application:,,,/images/" + bitmapstatus + ".gif"), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            frame = 0;
            Source = decoder.Frames[0];
            timer.Start();
        }

        public void StopAnimate()
        {
            timer.Stop();
        }
    }
}
