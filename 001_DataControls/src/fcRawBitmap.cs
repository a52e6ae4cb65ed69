/*
 * Holds a 32-bit ARGB GDI+ bitmap that can be built from a stream, bitmap, image, icon or screen
 * grab, edited pixel by pixel through raw pointers, and encoded as GIF, PNG, JPEG, ICO or BMP.
 * Pixel work follows one pattern: LockBitmap locks the whole image and sets pBase, PixelAt turns
 * coordinates into addresses from that base, and UnlockBitmap ends the lock before the bitmap is
 * drawn or saved. fcPixelDataARGB is one pixel in memory order, with hue, brightness, saturation
 * and the colour-to-alpha step used for background removal. fcRawBitmapConverter lets the designer
 * serialize an instance as a call to the Bitmap constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;

namespace DataControls
{
	[TypeConverter(typeof(fcRawBitmapConverter)),
			DefaultProperty("Bitmap")]
	public class fcRawBitmap : System.ComponentModel.Component
	{
		#region Construction/Destruction
		public fcRawBitmap(fcStream stream)
		{
			// A length of -1 makes Load read exactly the pixel data that the header describes.
			Load(stream, -1);
		}
		public fcRawBitmap(fcStream stream, int len)
		{
			Load(stream, len);
		}

		public fcRawBitmap(Bitmap bitmap)
		{
			// 32bppRgb sources are copied pixel by pixel into a new ARGB bitmap. ARGB sources are
			// wrapped without a copy, so edits change the caller's bitmap. Any other format is
			// drawn over black.
			switch(bitmap.PixelFormat)
			{
				case PixelFormat.Format32bppRgb:
				{
					// A temporary wrapper gives the source its own lock, so both bitmaps can be
					// addressed through PixelAt at the same time.
					fcRawBitmap dummy = new fcRawBitmap();
					dummy.cBitmap = bitmap;

					dummy.LockBitmap();
					this.cBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
					LockBitmap();

					for(int y = 0; y < bitmap.Height; y++)
					{
						unsafe 
						{
							fcPixelDataARGB* result = (fcPixelDataARGB *)(void*)PixelAt(0, y);
							fcPixelDataARGB* srce = (fcPixelDataARGB *)(void*)dummy.PixelAt(0, y);
							for(int x = 0; x < bitmap.Width; x++)
								 *result++ = *srce++;
						}
					}
					UnlockBitmap();
					dummy.UnlockBitmap();
					cBitmap.MakeTransparent();
				}
				break;
				case PixelFormat.Format32bppArgb:
					cBitmap = bitmap;
					break;
				default:
				{
					cBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
					Graphics g = Graphics.FromImage(cBitmap);

					g.Clear(Color.Black);
					g.DrawImage(bitmap, 0, 0);
					g = null;
				}
				break;
			}
		}
		public fcRawBitmap(Image image)
		{
			// An ARGB image is copied. Any other format is drawn over black, which shows wherever
			// the source is transparent.
			if(image.PixelFormat == PixelFormat.Format32bppArgb)
				cBitmap = new Bitmap(image);
			else
			{
				cBitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
				Graphics g = Graphics.FromImage(cBitmap);

				g.Clear(Color.Black);
				g.DrawImage(image, 0, 0);
				g = null;
			}
		}

		public fcRawBitmap(Icon icon, int Width, int Height)
		{
			if(Width == 0)
				Width = icon.Width;
			if(Height == 0)
				Height = icon.Height;
 
			cBitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(cBitmap);

			g.Clear(Color.White);
			g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
			g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.AssumeLinear;
			if(Width != icon.Width || Height != icon.Height)
				icon = new Icon(icon, Width, Height);

			fcNativeMethods.IconInfo ii = new fcNativeMethods.IconInfo();
			fcNativeMethods.GetIconInfo(icon.Handle, out ii);
			// The icon's colour bitmap is read directly. Both handles from GetIconInfo are deleted
			// at the end.
			Bitmap clone = Bitmap.FromHbitmap(ii.hbmColor);
			int cWidth = clone.Width;
			int cHeight = clone.Height;
			BitmapData bm;

			switch(clone.PixelFormat)
			{
				case PixelFormat.Format32bppRgb:
				{
					bm = clone.LockBits(new Rectangle(0, 0, cWidth, cHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
					LockBitmap();
					for(int y = 0; y < Height; y++)
					{
						unsafe 
						{
							uint* result = (uint *)((byte*)bitmapData.Scan0.ToPointer() + (y * bitmapData.Stride));
							// Nearest-neighbour scaling: with Height 16 and a 32-row source, row 5
							// reads source row 10. Columns use the same rule at four bytes per
							// pixel.
							int srceY = y * cHeight / Height;
							uint* srce = (uint*)((byte*)bm.Scan0.ToPointer() + (srceY * bm.Stride));

							if(Width == cWidth)
							{
								for(int x = 0; x < Width; x++)
									 *result++ = *srce++;
							}
							else
							{
								for(int x = 0; x < Width; x++)
									 *result++ = *(uint*)((byte*)srce + (x * cWidth / Width) * 4);
							}
						}
					}
					clone.UnlockBits(bm);
					UnlockBitmap();
				}
				break;
				default:
					// Other formats fall back to drawing the icon over the white fill.
					g.DrawIcon(icon, new Rectangle(0, 0, Width, Height));
					break;
			}


			fcNativeMethods.DeleteObject(ii.hbmColor);
			fcNativeMethods.DeleteObject(ii.hbmMask);


			g = null;
		}
		public fcRawBitmap()
		{
		}
		~fcRawBitmap()
		{
			try
			{
				// Releases any open lock and ignores any exception that doing so throws.
				UnlockBitmap();
			}
			catch
			{
			}
			cBitmap = null;
		}
		#endregion

		#region cBitmap
		protected IntPtr pBase = IntPtr.Zero;
		protected Bitmap cBitmap;
		protected BitmapData bitmapData;
		
		public Bitmap Bitmap
		{
			get 
			{ 
				// Unlocking first hands callers a bitmap they can draw or save, but it ends any
				// pixel access in progress.
				UnlockBitmap();
				return cBitmap; 
			}
			set { cBitmap = value; }
		}

		public System.IO.MemoryStream EncodeImage(string MimeType)
		{
			System.Drawing.Imaging.EncoderParameters ep = new System.Drawing.Imaging.EncoderParameters(1);
			
			// A null MimeType means JPEG, and an unmatched type falls back to the first installed
			// encoder. GIF gets colour depth 8, JPEG gets quality 95, and every other codec gets
			// colour depth 24. The returned stream is left positioned at its end.
			if(null == MimeType) MimeType = "image/jpeg";
			System.Drawing.Imaging.ImageCodecInfo [] info = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
			System.Drawing.Imaging.ImageCodecInfo theCodec = info[0];
			for(int i = 0; i < info.Length; ++i) {
				if(info[i].MimeType == MimeType) theCodec = info[i];
			}

			if(theCodec.MimeType == "image/gif") {
				ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, 8L);
			} else if(theCodec.MimeType == "image/jpeg") {
				ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);
			} else {
				ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, 24L);
			}

			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			cBitmap.Save(ms, theCodec, ep);
			return ms;
		}
		#endregion

		#region Capture
		public void Grab(System.Windows.Forms.Control c)
		{
			Grab(c.Handle, false , 0, 0, c.Width, c.Height);
		}

		public void Grab(IntPtr hWndSrc, bool Client, int LeftSrc, int TopSrc, int WidthSrc, int HeightSrc)
		{
			IntPtr hMemoryDC, hBitmap, hOld;
			IntPtr hPal = IntPtr.Zero;
			IntPtr hOldPal = IntPtr.Zero;
			IntPtr hDC;
			// Client picks the client-area DC instead of the whole-window DC. LeftSrc and TopSrc
			// are relative to the DC chosen.
			if(Client)
				hDC = fcNativeMethods.GetDC(hWndSrc);
			else
				hDC = fcNativeMethods.GetWindowDC(hWndSrc);

			hMemoryDC = fcNativeMethods.CreateCompatibleDC(hDC);
			hBitmap   = fcNativeMethods.CreateCompatibleBitmap(hDC, WidthSrc, HeightSrc);

			hOld      = fcNativeMethods.SelectObject(hMemoryDC, hBitmap);
			int iCaps = fcNativeMethods.GetDeviceCaps(hDC, 38);
			int isPalDevice = iCaps & 0x100;
			int numpal = fcNativeMethods.GetDeviceCaps(hDC, 104);
			if(isPalDevice > 0 && numpal == 256)
			{
				fcNativeMethods.LOGPALLETTE pal = new fcNativeMethods.LOGPALLETTE();
				pal.palVersion = 0x300;
				pal.palNumEntries = (short)numpal;
				fcNativeMethods.GetSystemPaletteEntries(hDC, 0, numpal, out pal.palEntry000);
				hPal = fcNativeMethods.CreatePalette(pal);
				hOldPal = fcNativeMethods.SelectPalette(hMemoryDC, hPal, false);
				fcNativeMethods.RealizePalette(hMemoryDC);
			}

			fcNativeMethods.BitBlt(hMemoryDC, 0, 0, WidthSrc, HeightSrc, hDC, LeftSrc, TopSrc, 0xCC0020);

			// The bitmap is selected out of the memory DC before the DC is deleted. FromHbitmap
			// makes a copy, so the GDI bitmap and palette are deleted afterwards.
			hBitmap = fcNativeMethods.SelectObject(hMemoryDC, hOld);
			if(isPalDevice > 0 && numpal == 256)
				hPal = fcNativeMethods.SelectPalette(hMemoryDC, hOldPal, false);
			
			fcNativeMethods.DeleteDC(hMemoryDC);
			fcNativeMethods.ReleaseDC(hWndSrc, hDC);

			cBitmap = System.Drawing.Image.FromHbitmap(hBitmap, hPal);
			fcNativeMethods.DeleteObject(hBitmap);
			if(hPal != IntPtr.Zero)
				fcNativeMethods.DeleteObject(hPal);
		}
		#endregion
 
		#region Load
		private unsafe void Load(fcStream stream, int len)
		{
			fcNativeMethods.BITMAPINFOHEADER h = stream.BitmapInfoHeader;
			if(h.biSize != h.Length)
				throw new Exception("Stream is not positioned at the start of a BitmapInfoHeader");

			// len becomes the byte count after the header. A result below 1 means exactly datalen
			// is read.
			len -= h.Length;

			// Rows are padded to four bytes. Width 10 at 32 bits gives 40 + 3 = 43, masked down to
			// 40. Width 3 at 24 bits gives 9 + 3 = 12.
			int lineLength = h.biWidth * h.biBitCount / 8 + 3;
			lineLength &= ~3;
			int datalen = lineLength * h.biHeight * h.biPlanes;

			if(len < 1)
				len = datalen;
			else
			{
				// If fewer bytes are given than the header implies, the height is halved until the
				// data fits. For example, 32x64 at 32 bits needs 8192 bytes, and with 4096 it
				// becomes 32x32.
				while(len < datalen)
				{
					datalen /= 2;
					h.biHeight /= 2;
				}
			}

			byte[] buf = new byte[len];
			stream.Read(buf, 0, len);

			cBitmap = new Bitmap(h.biWidth, h.biHeight, PixelFormat.Format32bppArgb);

			LockBitmap();
			for(int y = 0; y < cBitmap.Height; y++)
			{
				fcPixelDataARGB * p = (fcPixelDataARGB*)(void*)PixelAt(0, y); 

				// Stored rows run bottom-up, so output row y reads stored row Height - 1 - y.
				// Every pixel is read as four bytes, B, G, R, A, whatever biBitCount says.
				int yy = (cBitmap.Height - y - 1) * lineLength;

				for(int x = 0; x < cBitmap.Width; x++)
				{
					p->B = buf[yy++];
					p->G = buf[yy++];
					p->R = buf[yy++];
					p->A = buf[yy++];
					p++;
				}

			}

			UnlockBitmap();
		}
		#endregion

		#region LockBitMap
		public void LockBitmap()
		{
			// Unlocking first lets LockBitmap be called while already locked. The whole image is
			// locked read-write as ARGB.
			UnlockBitmap();

			System.Drawing.GraphicsUnit unit = GraphicsUnit.Pixel;
			RectangleF boundsF = cBitmap.GetBounds(ref unit);
			Rectangle bounds = new Rectangle((int)boundsF.X, (int)boundsF.Y, (int)boundsF.Width, (int)boundsF.Height);
			bitmapData = cBitmap.LockBits(bounds, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			pBase = bitmapData.Scan0;
		}
		#endregion

		#region Pixel Manipulation
		public unsafe void MakeGreyScale()
		{
			LockBitmap();
			for(int y = 0; y < bitmapData.Height; y++)
			{
				fcPixelDataARGB* p = (fcPixelDataARGB *) (void*) PixelAt(0, y);
				for(int x = 0; x < bitmapData.Width; x++)
				{
					// Only alpha changes: each pixel keeps a quarter of its opacity, so 200
					// becomes 50.
					p->A = (byte)(p->A / 4);
						
					p++;
				}
			}
			UnlockBitmap();
		}
		public unsafe void MakeDisabled()
		{
			LockBitmap();
			for(int y = 0; y < bitmapData.Height; y++)
			{
				fcPixelDataARGB* p = (fcPixelDataARGB*) (void*) PixelAt(0, y);
				for(int x = 0; x < bitmapData.Width; x++)
				{
					// Each colour channel is averaged with the pixel's own alpha, so R 200 with A
					// 100 gives 150.
					int mid = p->A;
					p->R = (byte)((p->R + mid) / 2);
					p->G = (byte)((p->G + mid) / 2);
					p->B = (byte)((p->B + mid) / 2);
						
					p++;
				}
			}
			UnlockBitmap();
		}
		public unsafe void MakeBackgroundTransparent()
		{
			LockBitmap();

			fcPixelDataARGB [] corners = new fcPixelDataARGB[4];
			corners[0] = *(fcPixelDataARGB*) (void*) PixelAt(0, 0);
			corners[1] = *(fcPixelDataARGB*) (void*) PixelAt(0, bitmapData.Height - 1);
			corners[2] = *(fcPixelDataARGB*) (void*) PixelAt(bitmapData.Width - 1, bitmapData.Height - 1);
			corners[3] = *(fcPixelDataARGB*) (void*) PixelAt(bitmapData.Width - 1, 0);

			fcPixelDataARGB back = new fcPixelDataARGB();
			back.A = (byte)((corners[0].A + corners[1].A + corners[2].A + corners[3].A) / 4);
			back.R = (byte)((corners[0].R + corners[1].R + corners[2].R + corners[3].R) / 4);
			back.G = (byte)((corners[0].G + corners[1].G + corners[2].G + corners[3].G) / 4);
			back.B = (byte)((corners[0].B + corners[1].B + corners[2].B + corners[3].B) / 4);

			float hue = back.Hue;

			for(int y = 0; y < bitmapData.Height; y++)
			{
				fcPixelDataARGB* p = (fcPixelDataARGB*) (void*) PixelAt(0, y); 

				int x = 0;
				// Each row is turned transparent from the left until the first pixel whose hue is
				// more than 36 degrees from the corner average. x is then one past that pixel.
				while(x++ < bitmapData.Width)
				{
					float h = p->Hue;
					if(Math.Abs(h - hue) > 36)
						break;
					p->MakeTransparent(back);
					p++;
				}
				// If the left scan stopped early, the same scan runs in from the right edge.
				// Background enclosed by the shape is left as it is.
				if(x < bitmapData.Width)
				{
					x = bitmapData.Width - 1;
					p = (fcPixelDataARGB*) (void*) PixelAt(x, y); 
					while(x-- > 0)
					{
						float h = p->Hue;
						if(Math.Abs(h - hue) > 36)
							break;
						p->MakeTransparent(back);
						p--;
					}
				}
			}

			UnlockBitmap();
		}
		public void Paint(Graphics g, int left, int top)
		{
			g.DrawImage(Bitmap, left, top);
		}

		#region Pixel
		/// <summary>
		/// Retrieves the address of a pixel at the specified x and y coordinate in the bitmap.
		/// </summary>
		/// <param name="x">x coordinate of pixel</param>
		/// <param name="y">y coordinate of pixel</param>
		/// <returns>Address of specified pixel</returns>
		public IntPtr PixelAt(int x, int y)
		{
			if(bitmapData == null)
				LockBitmap();

			// Bytes per pixel come from Stride / Width, for example 40 / 10 = 4. An unlocked
			// bitmap is locked here on demand.
			return (IntPtr) (((IntPtr) pBase).ToInt64() + y * bitmapData.Stride + x * (bitmapData.Stride / bitmapData.Width));			
		}
		#endregion

		public void Save(string filename)
		{
			UnlockBitmap();
			// Writes JPEG whatever the file name's extension is.
			cBitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
		}
		public unsafe void Tint(double redScale, double greenScale, double blueScale, double alphaScale)
		{
			LockBitmap();
			for(int y = 0; y < bitmapData.Height; y++)
			{
				fcPixelDataARGB* p = (fcPixelDataARGB*) (void*) PixelAt(0, y);
				for(int x = 0; x < bitmapData.Width; x++)
				{
					double r = p->R * redScale;
					double g = p->G * greenScale;
					double b = p->B * blueScale;
					double a = p->A * alphaScale;
		
					// Scaled channels are clamped to 0..255, so R 200 scaled by 1.5 becomes 255.
					p->R = (byte)((r < 0) ? 0 : (r > 255) ? 255 : r);
					p->G = (byte)((g < 0) ? 0 : (g > 255) ? 255 : g);
					p->B = (byte)((b < 0) ? 0 : (b > 255) ? 255 : b);
					p->A = (byte)((a < 0) ? 0 : (a > 255) ? 255 : a);
					p++;
				}
			}
			UnlockBitmap();
		}
		#endregion

		#region Convert
		public unsafe System.IO.MemoryStream ToGIF(Color back)
		{
			// sub is back moved one step per channel, with 255 stepping down to 254. Back (255, 0,
			// 10) gives (254, 1, 11).
			Color sub = Color.FromArgb((back.R == 255 ? 254 : back.R + 1), (back.G == 255 ? 254 : back.G + 1), (back.B == 255 ? 254 : back.B + 1));

			// first make image with background and build substitute colour

			LockBitmap();
			for(int y = 0; y < bitmapData.Height; y++)
			{
				fcPixelDataARGB* p = (fcPixelDataARGB*) (void*) PixelAt(0, y);
				for(int x = 0; x < bitmapData.Width; x++)
				{
					// Pixels that are not fully opaque are blended over back and made opaque, so
					// fully transparent ones become exactly back. Opaque pixels already equal to
					// back are changed to sub, so MakeTransparent(back) does not clear them. The
					// wrapped bitmap itself is modified.
					if(p->A < 255)
					{
						p->R = (byte)((p->R * p->A + back.R * (255 - p->A)) / 255);
						p->G = (byte)((p->G * p->A + back.G * (255 - p->A)) / 255);
						p->B = (byte)((p->B * p->A + back.B * (255 - p->A)) / 255);
						p->A = 255;
					}
					else if(p->R == back.R && p->G == back.G && p->B == back.B)
					{
						p->R = sub.R;
						p->G = sub.G;
						p->B = sub.B;
					}
					p++;
				}
			}
			UnlockBitmap();

			cBitmap.MakeTransparent(back);

			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			cBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
			return ms;
		}

		public System.IO.MemoryStream ToPNG()
		{
			return EncodeImage("image/png");
		}
		public System.IO.MemoryStream ToJPG()
		{
			return EncodeImage("image/jpeg");
		}
		public System.IO.MemoryStream ToICO()
		{
			IntPtr p = cBitmap.GetHicon();
			Icon ico = Icon.FromHandle(p);
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			ico.Save(ms);

			return ms; 
		}
		public System.IO.MemoryStream ToBMP()
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			cBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp); 
			return ms; 
		}
		#endregion

		#region UnlockBitMap
		public void UnlockBitmap()
		{
			if(bitmapData != null)
			{
				cBitmap.UnlockBits(bitmapData);
				bitmapData = null;
				pBase = IntPtr.Zero;
			}
		}
		#endregion

		#region Mem Move
		public static void MemMove(System.IO.Stream source, ref byte [] dest)
		{
			source.Read(dest, 0, dest.Length);
		}		
		public static void MemMove(System.IO.Stream source, IntPtr dest, int size)
		{
			byte [] buf = new byte[size];
			source.Read(buf, 0, size);
			MemMove(buf, dest);
		}		
		public static unsafe void MemMove(byte [] source, IntPtr dest)
		{
			// Copies source.Length bytes to dest, so dest must point to at least that much
			// writable memory.
			byte* pd = (byte*)(void*)dest;
			foreach(byte b in source)
			{
				*pd = b;
				pd++;
			}
		}
		public static unsafe void MemMove(IntPtr source, ref byte [] dest)
		{
			byte* ps = (byte*)(void*)source;
			for(int i = 0; i < dest.Length; i++)
			{
				dest[i] = *ps;
				ps++;
			}
		}
		#endregion
	}

	/// <summary>
	/// The field order B, G, R, A matches the byte layout of a locked 32bppArgb pixel, so pointers
	/// into bitmap data are cast to this struct.
	/// </summary>
	public struct fcPixelDataARGB
	{
		public byte B;
 		public byte G;
 		public byte R;
 		public byte A;

		public float Hue
		{
			get
			{
				// Hue in degrees from -180 to 180: pure red gives 0, pure green 120 and pure blue
				// -120. When R equals the mean of G and B, including any grey, the result is 90.
				double HU = Math.Sqrt(3) / 2.0;
				double D = (R - (G + B) / 2.0);
				if(D == 0)
					return 90;

				return (float)(180 / Math.PI * Math.Atan2(HU * (G - B), D));
			}
		}
		public float Brightness
		{
			get
			{
				return (R + G + B) / (3 * 255f);
			}
		}
		public float Saturation
		{
			get
			{
				// Zero for any grey and 1 for pure red, green or blue.
				return (float)(Math.Sqrt((double)(R * R + G * G + B * B - R * G - R * B - B * G)) / 255.0);
			}
		}
		public void MakeTransparent(fcPixelDataARGB background)
		{
			// Each channel's distance from the background is doubled and clamped to 0..255. That
			// distance then becomes an alpha share of up to 85, so the three shares sum to at most
			// 255. For R 200 on 150, R becomes 250 with a share of 85*50/100 = 42. For R 230, R
			// becomes 255 with 85*80/105 = 64. A channel equal to the background adds 0.
			int newR = R;
			int offR = newR - background.R;
			newR += offR;

			int newG = G;
			int offG = newG - background.G;
			newG += offG;

			int newB = B;
			int offB = newB - background.B;
			newB += offB;

			if(newR < 0)
				newR = 0;
			else if(newR > 0xff)
				newR = 0xff;

			if(newG < 0)
				newG = 0;
			else if(newG > 0xff)
				newG = 0xff;

			if(newB < 0)
				newB = 0;
			else if(newB > 0xff)
				newB = 0xff;

			if(newR != background.R)
				offR = 85 * offR / (newR - background.R);
			else
				offR = 0;
			if(newG != background.G)
				offG = 85 * offG / (newG - background.G);
			else
				offG = 0;
			if(newB != background.B)
				offB = 85 * offB / (newB - background.B);
			else
				offB = 0;

			A = (byte)(offR + offG + offB);
			R = (byte)newR;
			G = (byte)newG;
			B = (byte)newB;
		}
	}

	public class fcRawBitmapList : System.Collections.ArrayList
	{
		public fcRawBitmap this[int index]
		{
			// Items that are not fcRawBitmap come back as null.
			get { return base[index] as fcRawBitmap; }
		}
	}

	public class fcRawBitmapConverter:System.ComponentModel.TypeConverter
	{
		public override bool CanConvertTo
			(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType==typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				return true;
			
			return base.CanConvertTo(context, destinationType);
		}
		public override object ConvertTo
			(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{

			// The descriptor names the fcRawBitmap(Bitmap) constructor with the current Bitmap.
			// Reading Bitmap also ends any open pixel lock.
			if (destinationType==typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) && value is fcRawBitmap ) 
			{
				fcRawBitmap f = value as fcRawBitmap;

				Type[] members = new Type[1];
				members[0] = typeof(Bitmap);
					
				object[] values = new object[1];
				values[0] = f.Bitmap;
					
				System.ComponentModel.Design.Serialization.InstanceDescriptor des = new System.ComponentModel.Design.Serialization.InstanceDescriptor
					(typeof(fcRawBitmap).GetConstructor(members), values, true);
				return des;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
