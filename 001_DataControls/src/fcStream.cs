/*
 * Wraps a stream, passing the Stream members straight through, and adds typed properties that read
 * or write one value at the current position through a BinaryReader or BinaryWriter made on first
 * use. Nothing marks the values in the stream, so they read back correctly only in the order and
 * types they were written.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DataControls
{
	/// <summary>
	/// A stream over another stream, with typed properties: each get reads the next value, each
	/// set writes one.
	/// </summary>
	public class fcStream : Stream
	{
		private Stream stream;
		private BinaryReader reader;
		private BinaryWriter writer;

		public fcStream(Stream stream)
		{
			this.stream = stream;
		}

		private BinaryReader Reader
		{
			get { if (reader == null) reader = new BinaryReader(stream); return reader; }
		}

		private BinaryWriter Writer
		{
			get { if (writer == null) writer = new BinaryWriter(stream); return writer; }
		}

		public double Double
		{
			get { return Reader.ReadDouble(); }
			set { Writer.Write(value); }
		}

		public int Int
		{
			get { return Reader.ReadInt32(); }
			set { Writer.Write(value); }
		}

		public DateTime DateTime
		{
			// Stored as the 64-bit ToBinary form, which also keeps the DateTime's Kind.
			get { return DateTime.FromBinary(Reader.ReadInt64()); }
			set { Writer.Write(value.ToBinary()); }
		}

		public string String
		{
			get { return Reader.ReadString(); }
			// BinaryWriter writes the string length-prefixed; null is written as empty and reads
			// back as "".
			set { Writer.Write(value ?? ""); }
		}

		/// <summary>
		/// Reads a BITMAPINFOHEADER as it lies in a .bmp or .ico file.
		/// </summary>
		public fcNativeMethods.BITMAPINFOHEADER BitmapInfoHeader
		{
			get
			{
				// Reads 40 bytes and pins the array so its address stays fixed while Marshal
				// copies it into the struct; finally frees the pin even when the copy throws.
				byte[] buf = Reader.ReadBytes(Marshal.SizeOf(typeof(fcNativeMethods.BITMAPINFOHEADER)));
				GCHandle handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
				try
				{
					return (fcNativeMethods.BITMAPINFOHEADER)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(fcNativeMethods.BITMAPINFOHEADER));
				}
				finally
				{
					handle.Free();
				}
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return stream.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			stream.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			// The writer is flushed first, so its buffered bytes reach the inner stream before
			// that stream flushes.
			if (writer != null)
				writer.Flush();
			stream.Flush();
		}

		public override bool CanRead { get { return stream.CanRead; } }
		public override bool CanSeek { get { return stream.CanSeek; } }
		public override bool CanWrite { get { return stream.CanWrite; } }
		public override long Length { get { return stream.Length; } }
		public override long Position { get { return stream.Position; } set { stream.Position = value; } }
		public override long Seek(long offset, SeekOrigin origin) { return stream.Seek(offset, origin); }
		public override void SetLength(long value) { stream.SetLength(value); }
	}
}
