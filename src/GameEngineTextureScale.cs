/*
 * Resizes a texture by bilinear sampling. Bilinear maps each target pixel back to a fractional
 * source position, blends its two neighbours in each of two rows, then blends the rows with Lerp,
 * a per-channel blend that includes alpha.
 */
using UnityEngine;

public static class GameEngineTextureScale
{
    /// <summary>
    /// Resizes the texture in place to newWidth x newHeight, each new pixel blended from the four
    /// nearest pixels of the old one. The corners stay where they are.
    /// </summary>
    public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
    {
        int width = texture.width;
        int height = texture.height;
        Color[] source = texture.GetPixels();
        Color[] result = new Color[newWidth * newHeight];

        // Maps the first and last target pixels onto the first and last source pixels; e.g. width
        // 4 to 7 gives 3/6 = 0.5, so x = 6 reads column 3. A target size of 1 gives 0, sampling
        // only column 0.
        float ratioX = newWidth > 1 ? (float)(width - 1) / (newWidth - 1) : 0f;
        float ratioY = newHeight > 1 ? (float)(height - 1) / (newHeight - 1) : 0f;

        for (int y = 0; y < newHeight; y++)
        {
            float sourceY = y * ratioY;
            int y0 = (int)sourceY;
            // The clamp keeps the neighbour inside the image on the last row, where fy is 0.
            int y1 = Mathf.Min(y0 + 1, height - 1);
            float fy = sourceY - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float sourceX = x * ratioX;
                int x0 = (int)sourceX;
                int x1 = Mathf.Min(x0 + 1, width - 1);
                float fx = sourceX - x0;

                Color bottom = Lerp(source[y0 * width + x0], source[y0 * width + x1], fx);
                Color top = Lerp(source[y1 * width + x0], source[y1 * width + x1], fx);
                result[y * newWidth + x] = Lerp(bottom, top, fy);
            }
        }

        // The source pixels were copied out above, before the texture is resized.
        texture.Resize(newWidth, newHeight);
        texture.SetPixels(result);
        texture.Apply();
    }

    static Color Lerp(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
