// Stand-in for the Unity engine: empty partial shells of the audio clip and text asset types (the platform's inspector names them).
namespace UnityEngine
{
    public partial class AudioClip : Object { }
    public partial class TextAsset : Object { }
}
