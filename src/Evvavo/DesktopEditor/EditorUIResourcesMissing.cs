/*
 * Shows a localized line naming which resource types are missing and moves the scroll view's top
 * edge down to make room for it. SetMissing updates one type's flag, then rebuilds the message
 * from all four flags. When no flag is set, the message is hidden and the top offset is restored
 * to the value captured in Awake. A language change only reassigns the stored text; names are
 * looked up again on the next SetMissing call.
 */
using System.Collections.Generic;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Evvavo.Data.ServerData;

// ReSharper disable once CheckNamespace
namespace Evvavo.DesktopEditor
{
// ReSharper disable once InconsistentNaming
public class EditorUIResourcesMissing : MonoBehaviour
{
	[Tooltip("Padding for resources without missing message")]
	public int TopPaddingDefault = 3;
	[Tooltip("Padding for resources with missing message")]
	public int TopPaddingWithMessage = 38;
	
	public TextMeshProUGUI ResourcesMissingMessage;
	public RectTransform ScrollViewRect;
	
	[Header("Localization")]
	public string localizedKeyBase = "INSERT_KEY_HERE";
	public string localizedKeyVideo = "INSERT_KEY_HERE";
	public string localizedKeyImage = "INSERT_KEY_HERE";
	public string localizedKeyModel = "INSERT_KEY_HERE";
	public string localizedKeyAudio = "INSERT_KEY_HERE";
	
	private ResourceRequestType[] _types;
	private string _messageText;
	
	private RectTransform _rectTransform;
	/// <summary>
	/// Baseline top offset read once in Awake; ShowText offsets from it and HideText restores it.
	/// </summary>
	private Vector2 _topScrollViewRect;
	
	/// <summary>
	/// Holds only the four types added in Awake, each starting as not missing.
	/// </summary>
	private readonly Dictionary<ResourceRequestType, bool> _missingResources = new Dictionary<ResourceRequestType, bool>();
	private LanguageManager _languageManager;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
		_topScrollViewRect = ScrollViewRect.offsetMax;
		ResourcesMissingMessage.enabled = false;
		_languageManager = LanguageManager.Instance;
		_languageManager.OnChangeLanguage += OnChangeLanguage;
		
		// Runs once at start, when the stored text is still null.
		OnChangeLanguage(_languageManager);
		_missingResources.Add(ResourceRequestType.Image, false);
		_missingResources.Add(ResourceRequestType.Model, false);
		_missingResources.Add(ResourceRequestType.Video, false);
		_missingResources.Add(ResourceRequestType.Audio, false);
	}

	public void SetMissing(ResourceRequestType type, bool state)
    {
        // Types not registered in Awake are ignored without rebuilding the text.
        if(_missingResources.ContainsKey(type))
        {
            _missingResources[type] = state;
			MakeText();
        }
    }

	private void MakeText()
	{
		bool show = false;
		List<string> missingResourcesNames = new List<string>();
		// Each missing type adds its localized name; with image and audio missing the names are
		// joined as "Image, Audio" in bold after the base text.
		foreach (KeyValuePair<ResourceRequestType, bool> resource in _missingResources)
        {
			if (resource.Value)
			{
				switch (resource.Key)
				{
					case ResourceRequestType.Image:
						missingResourcesNames.Add(LanguageManager.Instance.GetTextValue(localizedKeyImage));
						break;
					case ResourceRequestType.Model:
						missingResourcesNames.Add(LanguageManager.Instance.GetTextValue(localizedKeyModel));
						break;
					case ResourceRequestType.Audio:
						missingResourcesNames.Add(LanguageManager.Instance.GetTextValue(localizedKeyAudio));
						break;
					case ResourceRequestType.Video:
						missingResourcesNames.Add(LanguageManager.Instance.GetTextValue(localizedKeyVideo));
						break;
				}

				show = true;
			}
        }

        if (show)
        {
            _messageText = LanguageManager.Instance.GetTextValue(localizedKeyBase) + "<b>" + string.Join(", ", missingResourcesNames.ToArray()) + "</b>";
            ResourcesMissingMessage.text = _messageText;
            ShowText();
        }
        else
        {
            _messageText = "";
            ResourcesMissingMessage.text = _messageText;
            HideText();
        }
	}

	private void HideText()
	{
		ScrollViewRect.offsetMax = _topScrollViewRect;
		ResourcesMissingMessage.enabled = false;
	}
    private void ShowText()
    {
    	ResourcesMissingMessage.enabled = true;
		// For example, a baseline y of -5, a message height of 20 and padding of 38 give -63,
		// lowering the top edge by 58.
		ScrollViewRect.offsetMax = new Vector2(_topScrollViewRect.x, _topScrollViewRect.y - ResourcesMissingMessage.preferredHeight - TopPaddingWithMessage);
    }
	
	private void OnChangeLanguage(LanguageManager languageManager)
	{
		ResourcesMissingMessage.text = _messageText;
	}

	private void OnDestroy()
	{
		// Removes the handler added in Awake so the manager no longer calls into a destroyed
		// component.
		_languageManager.OnChangeLanguage -= OnChangeLanguage;
	}
}
}
