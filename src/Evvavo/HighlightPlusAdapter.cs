/*
 * Creates Highlight Plus highlighters with the default Highlight Plus configs. An object carrying
 * a NonOverlayHighlighter gets its overlay zeroed and cleared.
 */
using UnityEngine;

namespace Evvavo
{
    public class HighlightPlusAdapter : HighlightAdapter
    {
        public HighlightPlusAdapter() : base(new DefaultHighlightPlusConfigs())
        {
        }

        public override Highlighter AddHighlighter(GameObject gameObject)
        {
            HighlightPlusEffect highlighter = gameObject.AddComponent<HighlightPlusEffect>();

            if (gameObject.GetComponent<NonOverlayHighlighter>())
            {
                highlighter.Effect.overlay = 0;
                highlighter.Effect.overlayColor = Color.clear;
            }
            
            return highlighter;
        }
    }
}
