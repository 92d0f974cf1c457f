// Stand-in for the TextureScale helper: resizes a texture's pixels in place, by nearest point or
// bilinear sampling.
using UnityEngine;

public static class TextureScale
{
    public static void Point(Texture2D tex, int newWidth, int newHeight) => Scale(tex, newWidth, newHeight, false);
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight) => Scale(tex, newWidth, newHeight, true);

    static void Scale(Texture2D tex, int w, int h, bool bilinear)
    {
        var src = tex.GetPixels();
        int sw = tex.width, sh = tex.height;
        var dst = new Color[w * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                float fx = w > 1 ? (float)x / (w - 1) * (sw - 1) : 0, fy = h > 1 ? (float)y / (h - 1) * (sh - 1) : 0;
                if (!bilinear) { dst[y * w + x] = src[Mathf.RoundToInt(fy) * sw + Mathf.RoundToInt(fx)]; continue; }
                int x0 = (int)fx, y0 = (int)fy, x1 = Mathf.Min(x0 + 1, sw - 1), y1 = Mathf.Min(y0 + 1, sh - 1);
                float tx = fx - x0, ty = fy - y0;
                dst[y * w + x] = Color.Lerp(Color.Lerp(src[y0 * sw + x0], src[y0 * sw + x1], tx), Color.Lerp(src[y1 * sw + x0], src[y1 * sw + x1], tx), ty);
            }
        tex.Resize(w, h);
        tex.SetPixels(dst);
        tex.Apply();
    }
}
