/*
 * Tooltip handler whose text is looked up by a serialized localization key through LanguageManager
 * when the component starts.
 */
using SmartLocalization;
using UnityEngine;

public class InspectorComponentHeaderTooltipHandler : TooltipHandler
{
    [SerializeField] private string _tooltipLocalizationKey;
    
    private void OnValidate()
    {
    }
    private void Start()
    {
        base.Start();
        // Runs after the base Start, so the localized value is set last.
        Text = LanguageManager.Instance.GetTextValue(_tooltipLocalizationKey);
    }
}
