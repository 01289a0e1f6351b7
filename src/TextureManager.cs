using System.Collections.Generic;
using SlimDX.Direct3D11;
using Device = SlimDX.Direct3D11.Device;

namespace LittleBigTable
{
    /// <summary>
    /// Loads each texture file once and hands out the same texture for later requests.
    /// </summary>
    public class TextureManager
    {
        private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public Texture2D MatchTextures(Device device, string fileName)
        {
            Texture2D texture;
            if (!textures.TryGetValue(fileName, out texture))
            {
                texture = Texture2D.FromFile(device, fileName);
                textures.Add(fileName, texture);
            }
            return texture;
        }
    }
}
