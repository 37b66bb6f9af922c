// Stand-in for the Unity engine, TEMPORARY: the few Texture2D members the web requests need (size, constructor,
// Reinitialize) until the UI stand-in brings Texture2D's members; the integrator drops this file then.
namespace UnityEngine
{
    public partial class Texture
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public partial class Texture2D
    {
        public Texture2D(int width, int height) => Reinitialize(width, height);

        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            return true;
        }
    }
}
