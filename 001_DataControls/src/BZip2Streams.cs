using System.IO;

namespace DataControls
{
	/// <summary>
	/// Reads BZip2 data; SharpZipLib does the work.
	/// </summary>
	public class BZip2InputStream : ICSharpCode.SharpZipLib.BZip2.BZip2InputStream
	{
		public BZip2InputStream(Stream stream) : base(stream)
		{
		}
	}

	/// <summary>
	/// Writes BZip2 data; SharpZipLib does the work.
	/// </summary>
	public class BZip2OutputStream : ICSharpCode.SharpZipLib.BZip2.BZip2OutputStream
	{
		public BZip2OutputStream(Stream stream) : base(stream)
		{
		}
	}
}
