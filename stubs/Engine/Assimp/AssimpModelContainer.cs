// Stand-in for the Assimp model loader's container of loaded models: no model is ever loaded here, so there is nothing to unload.
namespace Assimp
{
    public static class AssimpModelContainer
    {
        public static void UnloadAll() { }
    }
}
