// Stand-in for UnityEngine (Unity engine): image bytes to a blank Texture2D of the image's size (not a Unity API).
namespace UnityEngine
{
	internal static class Images
	{
		// A PNG gives its width and height; other data the 8x8 texture Unity shows for what it cannot decode
		internal static Texture2D Texture(byte[] bytes)
		{
			bool png = bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
			if (!png) return new Texture2D(8, 8);
			return new Texture2D(BigEndian(bytes, 16), BigEndian(bytes, 20));
		}

		static int BigEndian(byte[] b, int at)
		{
			return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
		}
	}
}
