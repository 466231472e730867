// Replacement for the Util.Noise helper: smooth gradient noise in three dimensions, mapped to 0..1
// and the same for the same input. Own code, written from its caller (VRCameraShake).
using System;

namespace Util {
	public static class Noise {
		static readonly int[] perm = MakePermutation();

		static int[] MakePermutation() {
			int[] p = new int[512];
			Random r = new Random(1);
			int[] b = new int[256];
			for (int i = 0; i < 256; i++) b[i] = i;
			for (int i = 255; i > 0; i--) {
				int j = r.Next(i + 1);
				int t = b[i]; b[i] = b[j]; b[j] = t;
			}
			for (int i = 0; i < 512; i++) p[i] = b[i & 255];
			return p;
		}

		static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }

		/// <summary>Dot product of the corner's gradient (one of twelve cube edges) with the offset.</summary>
		static double Gradient(int hash, double x, double y, double z) {
			switch (hash % 12) {
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x + z;
				case 5: return -x + z;
				case 6: return x - z;
				case 7: return -x - z;
				case 8: return y + z;
				case 9: return -y + z;
				case 10: return y - z;
				default: return -y - z;
			}
		}

		static double Lerp(double a, double b, double t) { return a + (b - a) * t; }

		public static float GetNoise(double x, double y, double z) {
			int X = (int)Math.Floor(x) & 255, Y = (int)Math.Floor(y) & 255, Z = (int)Math.Floor(z) & 255;
			x -= Math.Floor(x);
			y -= Math.Floor(y);
			z -= Math.Floor(z);
			double u = Fade(x), v = Fade(y), w = Fade(z);
			int a = perm[X] + Y, aa = perm[a] + Z, ab = perm[a + 1] + Z;
			int b = perm[X + 1] + Y, ba = perm[b] + Z, bb = perm[b + 1] + Z;
			double n = Lerp(
				Lerp(Lerp(Gradient(perm[aa], x, y, z), Gradient(perm[ba], x - 1, y, z), u),
					Lerp(Gradient(perm[ab], x, y - 1, z), Gradient(perm[bb], x - 1, y - 1, z), u), v),
				Lerp(Lerp(Gradient(perm[aa + 1], x, y, z - 1), Gradient(perm[ba + 1], x - 1, y, z - 1), u),
					Lerp(Gradient(perm[ab + 1], x, y - 1, z - 1), Gradient(perm[bb + 1], x - 1, y - 1, z - 1), u), v), w);
			// Gradient noise stays within about -1..1.
			return (float)Math.Max(0, Math.Min(1, (n + 1) / 2));
		}
	}
}
