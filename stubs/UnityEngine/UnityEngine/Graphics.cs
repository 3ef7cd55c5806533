// Stand-in for the Unity engine: Graphics (no rendering happens; a blit only remembers the active target).
namespace UnityEngine
{
    public class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            RenderTexture.active = dest;
        }
    }
}
