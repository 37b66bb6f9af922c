// Stand-in for the Unity engine: the asset and component types that several parts of the stand-in extend (partial classes).
namespace UnityEngine
{
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public partial class Sprite : Object { }
    public partial class Material : Object { }
    public partial class Shader : Object { }
    public partial class Mesh : Object { }
    public partial class Renderer : Component { }
    public partial class Collider : Component { }
    public partial class Camera : Behaviour { }
}
