// Stand-in for the Unity engine: what a script outside the engine's assembly shows of itself in the host's dump.
namespace UnityEngine
{
    public partial class MonoBehaviour
    {
        /// <summary>What a person sees of this script in a dump; null for nothing.</summary>
        protected virtual string DumpText => null;
        internal override string Describe() => DumpText;
    }
}
