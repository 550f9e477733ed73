using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace com.TalnoNor.Trading.controls.element.OnBoarding
{
	/// <summary>
	/// Plays the frames of an animated picture (a GIF held as a System.Drawing.Bitmap) in the tour window:
	/// one frame every Delay hundredths of a second (the GIF format's own unit), from the first frame on Play;
	/// with Repeat off it stops on the last frame. Dispose stops it and lets the frames go.
	/// </summary>
	public class GifAnimateControl : Decorator, IDisposable
	{
		private readonly Image image = new Image { Stretch = Stretch.Uniform };
		private DispatcherTimer timer;
		private BitmapSource[] frames;
		private int frame;

		public GifAnimateControl()
		{
			Child = image;
		}

		/// <summary>The pause between two frames, in hundredths of a second.</summary>
		public int Delay { get; set; }

		/// <summary>The picture whose frames are played.</summary>
		public System.Drawing.Bitmap Source { get; set; }

		/// <summary>Starts over from the first frame after the last one (else stays on the last).</summary>
		public bool Repeat { get; set; } = true;

		public void Play()
		{
			Stop();
			if (frames == null)
			{
				frames = ReadFrames(Source);
			}
			if (frames.Length == 0)
			{
				return;
			}
			frame = 0;
			image.Source = frames[0];
			if (frames.Length == 1)
			{
				return;
			}
			timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Math.Max(1, Delay) * 10) };
			timer.Tick += OnTick;
			timer.Start();
		}

		private void OnTick(object sender, EventArgs e)
		{
			if (frame + 1 >= frames.Length)
			{
				if (!Repeat)
				{
					Stop();
					return;
				}
				frame = -1;
			}
			frame++;
			image.Source = frames[frame];
		}

		private void Stop()
		{
			if (timer != null)
			{
				timer.Stop();
				timer.Tick -= OnTick;
				timer = null;
			}
		}

		// Each frame of the bitmap's time dimension, as a frozen WPF picture.
		private static BitmapSource[] ReadFrames(System.Drawing.Bitmap bitmap)
		{
			if (bitmap == null)
			{
				return new BitmapSource[0];
			}
			System.Drawing.Imaging.FrameDimension dimension = System.Drawing.Imaging.FrameDimension.Time;
			int count = 1;
			try
			{
				count = Math.Max(1, bitmap.GetFrameCount(dimension));
			}
			catch (Exception)
			{
				// A still picture has no time dimension: it is its one frame.
			}
			BitmapSource[] result = new BitmapSource[count];
			for (int i = 0; i < count; i++)
			{
				if (count > 1)
				{
					bitmap.SelectActiveFrame(dimension, i);
				}
				using (MemoryStream stream = new MemoryStream())
				{
					bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
					stream.Position = 0;
					BitmapImage picture = new BitmapImage();
					picture.BeginInit();
					picture.CacheOption = BitmapCacheOption.OnLoad;
					picture.StreamSource = stream;
					picture.EndInit();
					picture.Freeze();
					result[i] = picture;
				}
			}
			if (count > 1)
			{
				bitmap.SelectActiveFrame(dimension, 0);
			}
			return result;
		}

		public void Dispose()
		{
			Stop();
			image.Source = null;
			frames = null;
		}
	}
}
