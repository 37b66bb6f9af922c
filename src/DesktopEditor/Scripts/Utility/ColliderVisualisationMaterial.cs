/*
 * Lazily builds one shared material from the wireframe shader and caches it, making it again
 * whenever the cached material has been destroyed.
 */
using UnityEngine;

namespace DesktopEditor.Scripts.Utility
{
    public static class ColliderVisualisationMaterial
    {
        private static Shader _wireframeShader;
        private static Material _wireframeMaterial;

        public static Material WireframeMaterial => _wireframeMaterial 
            ? _wireframeMaterial 
            : CreateWireframeMaterial();

        private static Material CreateWireframeMaterial()
        {
            if (!_wireframeShader)
            {
                // The shader is looked up by name only while none is stored, then reused when the
                // material is rebuilt.
                _wireframeShader = Shader.Find("Evvavo/Effects/Wireframe");
            }

            _wireframeMaterial = new Material(_wireframeShader);
            return _wireframeMaterial;
        }
    }
}
