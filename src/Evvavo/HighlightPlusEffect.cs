/*
 * Drives a Highlight Plus HighlightEffect on the same GameObject from a HighlightPlusConfig. The
 * Effect property finds or adds that component on first use. Config and SetConfig store the config
 * and push it into the effect through SetupWithConfig. IsEnabled toggles both the component and
 * its highlighted state. The effect is created hidden in Awake and destroyed with this component.
 */
using System.Collections.Generic;
using UnityEngine;
using HighlightPlus;

namespace Evvavo
{
    /// <summary>
    /// Реалізація висвітлення для Highlight Plus
    /// </summary>
    public class HighlightPlusEffect : Highlighter
    {
        private HighlightPlusConfig _config;
        private HighlightEffect _effect;

        public override bool IsEnabled
        {
            get => Effect.enabled;
            set
            {
                if (Effect)
                {
                    Effect.enabled = value;
                    Effect.highlighted = value;
                }
            }
        }

        public override IHighlightConfig Config
        {
            get => _config;
            set
            {
                // The cast throws InvalidCastException for any other IHighlightConfig type.
                _config = (HighlightPlusConfig) value;
                SetupWithConfig();
            }
        }

        public HighlightEffect Effect
        {
            get
            {
                if (!_effect && gameObject)
                {
                    _effect = gameObject.GetComponent<HighlightEffect>();

                    if (!_effect)
                    {
                        _effect = gameObject.AddComponent<HighlightEffect>();
                    }
                }

                return _effect;
            }

            set
            {
                // Unity's bool conversion rejects null and destroyed objects. So SetConfig without
                // newEffect keeps the current component, which is found or added lazily.
                if (value)
                {
                    _effect = value;
                }
            }
        }

        private void Awake()
        {
            SetupWithConfig();
            // When AddComponent runs Awake, _config is still null, so SetupWithConfig returns
            // early. This line still forces the HighlightEffect to be created, starting hidden.
            IsEnabled = false;
        }

        private void OnDestroy()
        {
            if (Effect)
            {
                Destroy(Effect);
            }
        }

        public override void SetConfig(IHighlightConfig config, IHighlightComponent newEffect = null, bool needsRefresh = true)
        {
            _config = (HighlightPlusConfig) config;

            Effect = (HighlightEffect)newEffect;

            SetupWithConfig();
        }

        public override void SetIgnoredRenderers(IEnumerable<Renderer> renderers)
        {
            _effect.SetIgnoredRenderers(renderers);
        }
        
        private void SetupWithConfig()
        {
            if (_config == null)
            {
                return;
            }
            
            // Limits the effect to cameras rendering the Highlight layer; for example, if that
            // layer is index 8, the mask is 256.
            Effect.camerasLayerMask = 1 << LayerMask.NameToLayer("Highlight");
            Effect.outlineQuality = _config.OutlineQualityLevel;
            Effect.glowQuality = _config.GlowQualityLevel;
            Effect.normalsOption = NormalsOption.PreserveOriginal;
            Effect.outlineColor = _config.OutlineColor;
            Effect.outlineWidth = _config.OutlineWidth;
            Effect.overlayColor = _config.OverlayColor;
            Effect.glowWidth = _config.GlowWidth;
            Effect.outlineVisibility = _config.OutlineVisibility;
            Effect.cullBackFaces = false;
            Effect.seeThrough = _config.SeeThroughEffectMode;

            Effect.hitFxInitialIntensity = Effect.glow = 0;
            // A clear overlay means no overlay; any other color gets half intensity, so
            // CollisionHighlight's red overlay gives 0.5.
            Effect.overlay = _config.OverlayColor == Color.clear ? 0 : 0.5f;
            Effect.hitFxFadeOutDuration = Effect.hitFxFadeOutDuration = 0;
            
            Effect.GPUInstancing = true;
            // Mesh combining is on only when a HighlightCombineMeshes component is on this object.
            Effect.combineMeshes = GetComponent<HighlightCombineMeshes>();
        }
    }
}
