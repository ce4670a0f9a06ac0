// Stands in for Unity's WWW download: file:// reads the file; an http URL reads
// $WWW_ROOT/<host><path>, the news server's stand-in. It is done as soon as it is made.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW
	{
		public readonly string url;
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			string path = null;
			if (url.StartsWith("file://")) {
				path = url.Substring("file://".Length);
			} else {
				string root = Environment.GetEnvironmentVariable("WWW_ROOT");
				if (!string.IsNullOrEmpty(root) && Uri.TryCreate(url, UriKind.Absolute, out Uri u))
					path = Path.Combine(root, u.Host + u.AbsolutePath);
			}
			if (path != null && File.Exists(path)) {
				bytes = File.ReadAllBytes(path);
				text = Encoding.UTF8.GetString(bytes);
			} else {
				error = "Could not resolve host or file: " + url;
				bytes = new byte[0];
				text = "";
			}
		}

		/// <summary>A texture sized from the PNG header, or null when the bytes are no PNG.</summary>
		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				if (b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return null;
				Texture2D t = new Texture2D(BigEndian(b, 16), BigEndian(b, 20));
				t.name = Path.GetFileNameWithoutExtension(url);
				return t;
			}
		}
		static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
	}
}
