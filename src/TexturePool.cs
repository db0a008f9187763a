using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Textures kept in memory by name; callers load from disk or Resources when it has none.
/// </summary>
public class TexturePool : Singleton<TexturePool>
{
    private Dictionary<string, Texture2D> mTextures = new Dictionary<string, Texture2D>();

    public Texture2D GetTexture(string name)
    {
        Texture2D texture;
        mTextures.TryGetValue(name, out texture);
        return texture;
    }
}
