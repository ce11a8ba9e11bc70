// Stand-in for the J# runtime library (vjslib), which no package registry serves. It holds only
// the members that frmMain calls, with Java's behaviour; J# maps Java's byte to sbyte. The zip
// format itself is left to System.IO.Compression.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace java.lang
{
	public class Integer
	{
		/// <summary>
		/// Decimal digits with an optional sign; anything else throws.
		/// </summary>
		public static int parseInt(string s)
		{
			return Int32.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}
	}
}

namespace java.text
{
	public class DecimalFormat
	{
		private string pattern;
		private int fractionDigits;

		public DecimalFormat(string pattern)
		{
			this.pattern = pattern;
			int point = pattern.IndexOf('.');
			this.fractionDigits = point == -1 ? 0 : pattern.Length - point - 1;
		}

		/// <summary>
		/// Rounds half to even, as Java's DecimalFormat does by default.
		/// </summary>
		public string format(double number)
		{
			decimal rounded = Math.Round((decimal)number, this.fractionDigits, MidpointRounding.ToEven);
			return rounded.ToString(this.pattern, CultureInfo.CurrentCulture);
		}
	}
}

namespace java.io
{
	public class FileOutputStream
	{
		internal FileStream stream;

		public FileOutputStream(string name)
		{
			this.stream = new FileStream(name, FileMode.Create, FileAccess.Write);
		}

		public void close()
		{
			this.stream.Close();
		}
	}

	public class FileInputStream
	{
		private FileStream stream;

		public FileInputStream(string name)
		{
			this.stream = new FileStream(name, FileMode.Open, FileAccess.Read);
		}

		/// <summary>
		/// Returns the number of bytes read, or -1 at the end of the file.
		/// </summary>
		public int read(sbyte[] b, int off, int len)
		{
			// The runtime lets an sbyte[] be used as the byte[] with the same bits, so no copy is made.
			int count = this.stream.Read((byte[])(object)b, off, len);
			return count == 0 && len > 0 ? -1 : count;
		}

		public void close()
		{
			this.stream.Close();
		}
	}
}

namespace java.util.zip
{
	public class ZipEntry
	{
		public const int DEFLATED = 8;

		internal string name;
		internal int method = -1;
		internal long time = -1;

		public ZipEntry(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// 8 is DEFLATED, 0 is STORED.
		/// </summary>
		public void setMethod(int method)
		{
			this.method = method;
		}

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC.
		/// </summary>
		public void setTime(long time)
		{
			this.time = time;
		}
	}

	public class ZipOutputStream
	{
		private ZipArchive archive;
		private ZipArchiveEntry archiveEntry;
		private Stream entryStream;

		public ZipOutputStream(java.io.FileOutputStream output)
		{
			this.archive = new ZipArchive(output.stream, ZipArchiveMode.Create);
		}

		public void putNextEntry(ZipEntry e)
		{
			this.closeEntry();
			this.archiveEntry = this.archive.CreateEntry(e.name, e.method == 0 ? CompressionLevel.NoCompression : CompressionLevel.Optimal);
			if (e.time != -1)
			{
				this.archiveEntry.LastWriteTime = DateTimeOffset.FromUnixTimeMilliseconds(e.time).ToLocalTime();
			}
		}

		public void write(sbyte[] b, int off, int len)
		{
			if (this.entryStream == null)
			{
				this.entryStream = this.archiveEntry.Open();
			}
			this.entryStream.Write((byte[])(object)b, off, len);
		}

		public void closeEntry()
		{
			if (this.entryStream != null)
			{
				this.entryStream.Dispose();
				this.entryStream = null;
			}
			this.archiveEntry = null;
		}

		/// <summary>
		/// Writes the archive's directory; the archive closes the file under it.
		/// </summary>
		public void close()
		{
			this.closeEntry();
			this.archive.Dispose();
		}
	}
}
