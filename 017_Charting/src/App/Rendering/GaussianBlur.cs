/*
 * Builds a soft drop shadow from a bitmap's alpha. CreateBlurredShadow paints the image as black,
 * with alpha equal to source alpha × opacity, onto a canvas padded by radius on each side. It then
 * blurs that canvas with three box-blur passes, sized by BuildParameterSets to approximate a
 * Gaussian with sigma equal to radius. Each BoxBlurHorizontal call blurs rows from the canvas into
 * a clone and then columns from the clone back into the canvas, so the result lands in the
 * returned bitmap and the clone serves only as scratch.
 */
namespace App.Rendering
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;

    public static class GaussianBlur
	{
		/// <summary>
		/// Bytes per pixel in the 32bpp ARGB data the blur walks.
		/// </summary>
		private const int InflateAmount = 4;

		/// <summary>
		/// The caller owns the returned bitmap, which is 2 × radius larger in each direction; for
		/// example, 100×40 with radius 5 gives 110×50 with the image drawn at (5,5).
		/// </summary>
		public static Bitmap CreateBlurredShadow(Bitmap bitmap, int radius, float opacity)
		{
			// Each output R, G and B is 1 − source alpha, and output alpha is source alpha ×
			// opacity. An opaque pixel therefore becomes black at alpha opacity (0.5 gives about
			// 128), and a transparent one stays fully transparent.
			ColorMatrix matrix = new ColorMatrix(new[] 
			{
				new float[]{0,0,0,0,0},
				new float[]{0,0,0,0,0}, 
				new float[]{0,0,0,0,0}, 
				new float[]{-1,-1,-1,opacity,0}, 
				new float[]{1,1,1,0,1} 
			});

			ImageAttributes attributes = new ImageAttributes();
			attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

			Bitmap b = new Bitmap(bitmap.Width + 2 * radius, bitmap.Height + 2 * radius);


			using (Graphics G = Graphics.FromImage(b))
			{
				G.DrawImage(bitmap, new Rectangle(radius, radius, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
			}
			attributes.Dispose();

			// Same-size copy that receives the row pass.
			Bitmap b1 = b.Clone() as Bitmap;

			BitmapData bitmapData = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			BitmapData bitmapData1 = b1.LockBits(new Rectangle(0, 0, b1.Width, b1.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			double r = radius;
			// Three box widths for sigma = radius; radius 5 gives 9, 9 and 11, so half-widths 4, 4
			// and 5.
			int[] ParameterSets = BuildParameterSets(r, 3);

			BoxBlurHorizontal(bitmapData, bitmapData1, b.Width, b.Height, (ParameterSets[0] - 1) / 2);
			BoxBlurHorizontal(bitmapData, bitmapData1, b.Width, b.Height, (ParameterSets[1] - 1) / 2);
			BoxBlurHorizontal(bitmapData, bitmapData1, b.Width, b.Height, (ParameterSets[2] - 1) / 2);

			b.UnlockBits(bitmapData);
			b1.UnlockBits(bitmapData1);
			b1.Dispose();
			return b;
		}

		/// <summary>
		/// Running-sum box blur of half-width radius on each BGRA byte: rows of data1 go into
		/// data2, then columns of data2 go back into data1, with edges repeating the first and last
		/// pixel. With radius 1, a row 30, 60, 90 becomes 40, 60, 80.
		/// </summary>
		private static unsafe void BoxBlurHorizontal(BitmapData data1, BitmapData data2, int width, int height, int radius)
		{
			byte* scan0 = (byte*)(void*)data1.Scan0;
			byte* sourcePointer = (byte*)(void*)data2.Scan0;
			int radiusX = 2 * radius + 1;

			int* sseg = stackalloc int[4]; // source
			int* fseg = stackalloc int[4]; // first - left
			int* lseg = stackalloc int[4]; // last - right

			int scanline = data1.Stride;
			for (int lineOffset = 0; lineOffset < height; lineOffset++)
			{
				int offset = lineOffset * scanline;

				int leftPointer = offset;
				int ri = offset + radius * InflateAmount;
				for (int i = 0; i < 4; i++)
				{
					fseg[i] = scan0[offset + i];
					lseg[i] = scan0[offset + (width - 1) * InflateAmount + i];
					// The window starts as r+1 copies of the first pixel plus the first r pixels,
					// which clamps its left side before x=0.
					sseg[i] = (radius + 1) * fseg[i];
				}

				for (int j = 0; j < radius; j++)
				{
					for (int i = 0; i < 4; i++)
					{
						sseg[i] += scan0[offset + j * InflateAmount + i];
					}
				}

				// Left edge: the pixel entering on the right is added, and a copy of the first
				// pixel is subtracted as the left side leaves.
				for (int x = 0; x <= radius; x++)
				{
					for (int i = 0; i < 4; i++)
					{
						sseg[i] += scan0[ri + i] - fseg[i];

						sourcePointer[offset + i] = (byte)(sseg[i] / radiusX);
					}
					ri += InflateAmount;
					offset += InflateAmount;
				}

				for (int x = radius + 1; x < width - radius; x++)
				{
					for (int i = 0; i < 4; i++)
					{
						sseg[i] += scan0[ri + i] - scan0[leftPointer + i];

						sourcePointer[offset + i] = (byte)(sseg[i] / radiusX);
					}
					leftPointer += InflateAmount;
					ri += InflateAmount;
					offset += InflateAmount;
				}

				// Right edge: the entering pixel is the clamped last pixel.
				for (int x = width - radius; x < width; x++)
				{
					for (int i = 0; i < 4; i++)
					{
						sseg[i] += lseg[i] - scan0[leftPointer + i];

						sourcePointer[offset + i] = (byte)(sseg[i] / radiusX);
					}
					leftPointer += InflateAmount;
					offset += InflateAmount;
				}
			}

			// Column pass: the same steps, with Stride as the step between pixels.
			scanline = data2.Stride;
			for (int lineOffset = 0; lineOffset < width; lineOffset++)
			{
				int offset = lineOffset * 4;
				int leftPointer = offset;
				int ri = offset + radius * scanline;
				for (int i = 0; i < 4; i++)
				{
					fseg[i] = sourcePointer[offset + i];
					lseg[i] = sourcePointer[offset + (height - 1) * scanline + i];
					sseg[i] = (radius + 1) * fseg[i];
				}

				for (int j = 0; j < radius; j++)
				{
					for (int i = 0; i < 4; i++)
					{
						sseg[i] += sourcePointer[offset + j * scanline + i];
					}
				}

				for (int x = 0; x <= radius; x++)
				{
					for (int i = 0; i < 4; i++)
					{
						sseg[i] += sourcePointer[ri + i] - fseg[i];

						scan0[offset + i] = (byte)(sseg[i] / radiusX);
					}
					ri += scanline;
					offset += scanline;
				}

				for (int x = radius + 1; x < height - radius; x++)
				{
					for (int i = 0; i < 4; i++)
					{
						sseg[i] += sourcePointer[ri + i] - sourcePointer[leftPointer + i];

						scan0[offset + i] = (byte)(sseg[i] / radiusX);
					}

					leftPointer += scanline;
					ri += scanline;
					offset += scanline;
				}

				for (int x = height - radius; x < height; x++)
				{
					for (int i = 0; i < 4; i++)
					{
						sseg[i] += lseg[i] - sourcePointer[leftPointer + i];

						scan0[offset + i] = (byte)(sseg[i] / radiusX);
					}
					leftPointer += scanline;
					offset += scanline;
				}
			}
		}

		/// <summary>
		/// Box widths for BoxCount boxes that approximate a Gaussian of standard deviation Sigma.
		/// LowID is the odd width from sqrt(12σ²/n + 1), HighID is LowID + 2, and the first Limit
		/// boxes use LowID. For σ = 5 and n = 3: sqrt(101) ≈ 10.05 gives 10 and then 9, and Limit =
		/// round(−60 / −40) = 2, so the widths are 9, 9 and 11.
		/// </summary>
		private static int[] BuildParameterSets(double Sigma, int BoxCount)
		{
			int LowID = (int)Math.Floor(Math.Sqrt(((12 * Sigma * Sigma) / BoxCount) + 1));
			if (LowID % 2 == 0)
				LowID--;
			int HighID = LowID + 2;

			int Limit = (int)Math.Round(((12 * Sigma * Sigma) - (BoxCount * LowID * LowID) - (4 * BoxCount * LowID) - (3 * BoxCount)) / (-4 * LowID - 4));

			int[] Ret = new int[BoxCount];
			for (int a = 0; a < BoxCount; a++)
			{
				Ret[a] = a < Limit ? LowID : HighID;
			}
			return Ret;
		}
	}
}
