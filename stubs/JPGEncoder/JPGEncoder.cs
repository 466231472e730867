// Replacement for the JPGEncoder script: encodes a texture's pixels as JPEG through the
// BitMiracle.LibJpeg.NET package. Own code, written from its callers.
using System.IO;
using BitMiracle.LibJpeg;
using UnityEngine;

public class JPGEncoder {
	byte[] bytes;

	public bool isDone { get; private set; }

	/// <summary>Encodes at once; quality runs from 1 to 100.</summary>
	public JPGEncoder(Texture2D texture, float quality) {
		Color[] pixels = texture.GetPixels();
		SampleRow[] rows = new SampleRow[texture.height];
		for (int y = 0; y < texture.height; y++) {
			byte[] row = new byte[texture.width * 3];
			for (int x = 0; x < texture.width; x++) {
				// Unity's rows run bottom up, JPEG's top down.
				Color c = pixels[(texture.height - 1 - y) * texture.width + x];
				row[x * 3] = (byte)(Mathf.Clamp01(c.r) * 255);
				row[x * 3 + 1] = (byte)(Mathf.Clamp01(c.g) * 255);
				row[x * 3 + 2] = (byte)(Mathf.Clamp01(c.b) * 255);
			}
			rows[y] = new SampleRow(row, texture.width, 8, 3);
		}
		MemoryStream output = new MemoryStream();
		using (JpegImage image = new JpegImage(rows, Colorspace.RGB))
			image.WriteJpeg(output, new CompressionParameters { Quality = Mathf.RoundToInt(Mathf.Clamp(quality, 1, 100)) });
		bytes = output.ToArray();
		isDone = true;
	}

	public byte[] GetBytes() { return bytes; }
}
