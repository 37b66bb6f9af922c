/*
 * Supplies the Highlight Plus look for each highlight situation by overriding the base set of
 * configs. Each property is a get-only auto-property with an initializer, so its config is built
 * once per instance and the same object is returned on every read. The outline color is always
 * set. The overlay color only matters when it is not clear.
 */
namespace Evvavo
{
    public class DefaultHighlightPlusConfigs : DefaultHighlightConfigs
    {
        public override IHighlightConfig EditorSelected { get; } = new HighlightPlusConfig()
        {
            OutlineColor = UnityEngine.Color.cyan,
            OverlayColor = UnityEngine.Color.clear
        };

        public override IHighlightConfig EditorHovered { get; } = new HighlightPlusConfig()
        {
            OutlineColor = UnityEngine.Color.yellow,
            OverlayColor = UnityEngine.Color.clear
        };

        /// <summary>
        /// Collision, joint and mesh-preview configs set a non-clear overlay, so SetupWithConfig
        /// gives them overlay 0.5. The others use clear, which turns the overlay off.
        /// </summary>
        public override IHighlightConfig CollisionHighlight { get; } = new HighlightPlusConfig()
        {
            OutlineColor = UnityEngine.Color.red,
            OverlayColor = UnityEngine.Color.red
        };

        public override IHighlightConfig JointHighlight { get; } = new HighlightPlusConfig()
        {
            OutlineColor = UnityEngine.Color.green,
            OverlayColor = UnityEngine.Color.green
        };

        public override IHighlightConfig TouchHighlight { get; } = new HighlightPlusConfig()
        {
            OutlineColor = UnityEngine.Color.cyan,
            OverlayColor = UnityEngine.Color.clear
        };
        
        public override IHighlightConfig UseHighlight { get; } = new HighlightPlusConfig()
        {
            OutlineColor = UnityEngine.Color.yellow,
            OverlayColor = UnityEngine.Color.clear
        };

        public override IHighlightConfig ControllerTooltip { get; } = new HighlightPlusConfig()
        {
            OutlineColor = UnityEngine.Color.yellow,
            OverlayColor = UnityEngine.Color.clear
        };
        
        public override IHighlightConfig MeshPreview { get; } = new HighlightPlusConfig()
        {
            OutlineColor = UnityEngine.Color.white,
            OverlayColor = UnityEngine.Color.white
        };
    }
}
