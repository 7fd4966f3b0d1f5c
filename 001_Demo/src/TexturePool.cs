using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;

namespace Demo
{
    /// <summary>
    /// Loads each texture of the media folder once and shares it.
    /// </summary>
    public static class TexturePool
    {
        static Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public static Texture LoadTexture(Device device, string fileName)
        {
            Texture texture;
            if (!textures.TryGetValue(fileName, out texture))
            {
                texture = TextureLoader.FromFile(device, System.IO.Path.Combine(GameEngine.MediaPath, fileName));
                textures.Add(fileName, texture);
            }
            return texture;
        }

        /// <summary>
        /// Disposes every texture and empties the pool.
        /// </summary>
        public static void ReleaseAllTextures()
        {
            foreach (Texture texture in textures.Values)
                texture.Dispose();
            textures.Clear();
        }
    }
}
