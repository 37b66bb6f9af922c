/*
 * Inspector field for a resource reference, such as an image, audio clip or bundle, whose stored
 * value is a resource Guid string. A resource picked in the resource window arrives as a
 * ResourceDto through SetProperty and is stored by its Guid with a ModifyPropertyCommand. Its
 * localized name is then shown in the label and its tooltip. Stored Guids coming back through
 * ModifyPropertyCallback are looked up with API.GetResourceByGuid, and the callback replaces the
 * shown value with the returned ResourceDto. Guids listed as missing show a localized
 * missing-resource text instead.
 */
using System;
using System.Linq;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.Commands;
using Evvavo.Data.ServerData;
using Evvavo.WWW;

// ReSharper disable once CheckNamespace
namespace Evvavo.DesktopEditor.UI
{
    public sealed class ResourcePropertyField : InspectorPropertyField
    {
        public Button Button;
        public TooltipHandler TooltipHandler;
        
        [SerializeField] private TextMeshProUGUI _text;

        /// <summary>
        /// Label text last shown, restored when a value is rejected.
        /// </summary>
        private string _memento;

        /// <summary>
        /// Null or an unchanged value just restores the label. An empty string becomes the shown
        /// value without any command. A ResourceDto is stored by its Guid through a
        /// ModifyPropertyCommand, while any other value is taken as a Guid and only looked up for
        /// display, with no command.
        /// </summary>
        protected override void SetFieldValue(object value)
        {
            if (value == null || (PropertyValue != null && PropertyValue.Equals(value)))
            {
                SetText(_memento);
                return;
            }

            foreach (InspectorPropertyInfo info in Infos)
            {
                // The previous value is the current resource's Guid (the value itself while it is
                // still a Guid string), or each object's stored data when nothing is shown yet.
                info.PreModifyValue = PropertyValue != null 
                    ? (PropertyValue as ResourceDto)?.Guid ?? PropertyValue
                    : info.Property.Data?.PropertyValue.GetPropertyRealValue();
            }

            PropertyValue = value;
            
            if (PropertyValue is string stringValue && string.IsNullOrEmpty(stringValue))
            {
                return;
            }
            
            if (PropertyValue.GetType() == typeof(ResourceDto))
            {
                var resourceDto = (ResourceDto)PropertyValue;
                
                new ModifyPropertyCommand(Infos, resourceDto.Guid, InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback, true, true,
                    IsArrayMember, ArrayIndex).Execute();
            }
            else
            {
                API.GetResourceByGuid(PropertyValue.ToString(), GetResourceCallback);    
            }
        }

        protected override void InitCustomPropertyField()
        {
            Button.onClick.AddListener(ShowSelectionWindow);
        }

        /// <summary>
        /// index is not used, and the check skips a destroyed Unity object. A Guid in the missing
        /// list shows the missing text; if that resource is also among the loaded ones, its data
        /// becomes the shown value, otherwise the shown value stays as it was.
        /// </summary>
        public override void ModifyPropertyCallback(object value, int index)
        {
            if (!this)
            {
                return;
            }
            
            bool isMissingResource = false;
            string valueStr = value as string ?? string.Empty;
            
            if (!string.IsNullOrEmpty(valueStr))
            {
                isMissingResource = GameStateData.MissingResourcesGuids.Contains(valueStr);
            }

            if (isMissingResource)
            {
                if (GameStateData.LoadedResources.Contains(valueStr))
                {
                    PropertyValue = GameStateData.GetResourceData(valueStr);
                }
                
                string missingResourceText = LanguageManager.Instance.GetTextValue("INSPECTOR_MISSING_RESOURCE");
                SetText(missingResourceText);
                _memento = missingResourceText;

                return;
            }
            
            PropertyValue = value;

            // A Guid is resolved asynchronously; anything else, null included, blanks the label.
            if (PropertyValue is string)
            {
                API.GetResourceByGuid(PropertyValue.ToString(), GetResourceCallback);    
            }
            else
            {
                SetText("");
                _memento = "";
            }
        }

        /// <summary>
        /// Opens the shared resource window filtered to this property's resource kind and hands it
        /// this field.
        /// </summary>
        public void ShowSelectionWindow()
        {
            ResourceWindow.Instance.Show(this, GetResourceType());
        }

        /// <summary>
        /// Maps the property type, or its element type for array members, to a request kind.
        /// GameObject gives Bundle, texture and sprite types give Image, TextAsset gives File,
        /// audio types give Audio and video types give Video; any other type falls back to File.
        /// </summary>
        private ResourceRequestType GetResourceType()
        {
            Type propertyType = Infos.First().Property.PropertyInfo.PropertyType;
            Type propType = IsArrayMember ? propertyType.IsArray ? propertyType.GetElementType() : propertyType.GetGenericArguments().Single() : propertyType;
            
            if (propType != null)
            {
                if (propType == typeof(GameObject))
                {
                    return ResourceRequestType.Bundle;
                }

                if (propType == typeof(Texture) || propType == typeof(Sprite) || propType == typeof(TextureOnDemand) || propType == typeof(SpriteOnDemand))
                {
                    return ResourceRequestType.Image;
                }

                if (propType == typeof(TextAsset))
                {
                    return ResourceRequestType.File;
                }

                if (propType == typeof(AudioClip) || propType == typeof(AudioClipOnDemand))
                {
                    return ResourceRequestType.Audio;
                }

                if (propType == typeof(EvvavoVideoClip) || propType == typeof(VideoOnDemand))
                {
                    return ResourceRequestType.Video;
                }
            }
            
            return ResourceRequestType.File;
        }

        /// <summary>
        /// Goes through FieldValue, so the usual checks and command apply; the label shows the name
        /// at once rather than waiting for a lookup.
        /// </summary>
        public void SetProperty(ResourceDto resourceDto)
        {
            FieldValue = resourceDto;
            SetText(resourceDto.GetLocalizedName());
        }

        /// <summary>
        /// Clears the reference with a command carrying null, after noting each object's previous
        /// Guid or stored value.
        /// </summary>
        public void DeleteValue()
        {
            foreach (InspectorPropertyInfo info in Infos)
            {
                info.PreModifyValue = PropertyValue != null
                    ? (PropertyValue as ResourceDto)?.Guid
                    : info.Property.Data?.PropertyValue.GetPropertyRealValue();
            }
            
            new ModifyPropertyCommand(Infos, null, InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback, true, true,
                IsArrayMember, ArrayIndex).Execute();
            
            SetText("");
        }

        /// <summary>
        /// A null result still clears the shown value but leaves the label unchanged.
        /// </summary>
        private void GetResourceCallback(ResourceDto resource)
        {
            PropertyValue = resource;

            if (resource == null)
            {
                return;
            }
            
            SetText(resource.GetLocalizedName());
            _memento = resource.GetLocalizedName();
        }

        /// <summary>
        /// Both targets are optional; the tooltip is turned off when the text is empty.
        /// </summary>
        private void SetText(string text)
        {
            if (_text)
            {
                _text.text = text;
            }

            if (TooltipHandler)
            {
                TooltipHandler.Text = text;
                TooltipHandler.enabled = !string.IsNullOrEmpty(text);
            }
        }
    }
}
