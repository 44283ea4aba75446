/*
 * Static helpers for images: one rotates a flat, row-major Color array by 90 degrees, the other
 * resizes a texture by bilinear sampling into a new Texture2D.
 */
using UnityEngine;
using UnityEngine.Assertions;

public static class TextureUtility
{
    public static Color[] Rotate90(Color[] _source, int _width, int _height, bool _clockwise= true)
    {
        // The output has the same length; its rows are _height long and it has _width rows.
        Color[] aImage = new Color[_source.Length];

        int aX, aY;
        if(_clockwise)
        {
            for (var j = 0; j < _height; j++)
            {
                for (var i = 0; i < _width; i++)
                {
                        // Source pixel (i, j) goes to index i·_height + (_height - 1 - j). With
                        // width 3 and height 2, pixel (0,0) goes to index 1.
                        aX = (i + 1) * _height - j - 1;
                        // The clockwise branch reads the source back to front. With 6 pixels,
                        // (0,0) reads index 5.
                        aY = _source.Length - 1 - (j * _width + i);
                        aImage[aX] = _source[aY];
                }
            }
        }
        else
        {
            for (var j = 0; j < _height; j++)
            {
                for (var i = 0; i < _width; i++)
                {
                    aX = (i + 1) * _height - j - 1;
                    aY = j * _width + i;
                    aImage[aX] = _source[aY];
                }
            }
        }

        return aImage;
    }

    // https://gamedev.stackexchange.com/questions/175400/is-there-a-unity-script-to-resize-textures-in-the-editor
    public static Texture2D Scale(Texture2D _source, int _targetWidth, int _targetHeight)
    {
        // Returns null for a zero or negative target size.
        if (_targetWidth <= 0 || _targetHeight <= 0) { Debug.LogWarning("Scale is impossible! Target size should be at least 1x1"); return null; }

        var aTexture2D = new Texture2D(_targetWidth, _targetHeight);
        var aPixels = new Color[_targetWidth * _targetHeight];

        for (int y = 0; y < aTexture2D.height; ++y)
        {
            for (int x = 0; x < aTexture2D.width; ++x)
            {
                Vector2 _point;
                // Sample points run 0 to (n-1)/n and never reach 1. A width of 4 samples 0, 0.25,
                // 0.5 and 0.75.
                _point.x = Mathf.Clamp01(x / ((float)aTexture2D.width));
                _point.y = Mathf.Clamp01(y / ((float)aTexture2D.height));
                aPixels[y * aTexture2D.width + x] = _source.GetPixelBilinear(_point.x, _point.y);
            }
        }

        aTexture2D.SetPixels(aPixels);
        // Apply uploads the pixels set above, and the texture shows them only after this call.
        aTexture2D.Apply();

        return aTexture2D;
    }
}
