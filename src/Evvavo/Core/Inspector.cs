using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Evvavo
{
    /// <summary>A property of a scene object's component shown in the inspector, with its stored value.</summary>
    public class InspectorProperty
    {
        private static readonly Type[] ResourceTypes =
        {
            typeof(Texture), typeof(TextureOnDemand), typeof(Sprite), typeof(SpriteOnDemand), typeof(AudioClip),
            typeof(AudioClipOnDemand), typeof(TextAsset), typeof(EvvavoVideoClip), typeof(VideoOnDemand), typeof(GameObject)
        };

        /// <summary>"Component_Id__Property": unique among the object's properties.</summary>
        public string Name;
        public I18n LocalizedName;
        public PropertyInfo PropertyInfo;
        public ComponentReference ComponentReference;
        public bool IsResource;
        public InspectorPropertyData Data;

        /// <summary>Resource properties (and arrays of them) hold resource guids.</summary>
        public static bool IsResourceType(Type type)
        {
            Type item = type;
            if (type.IsArray)
            {
                item = type.GetElementType();
            }
            else if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
            {
                item = type.GetGenericArguments()[0];
            }
            return ResourceTypes.Contains(item);
        }
    }

    public class InspectorMethod
    {
        public I18n LocalizedName;
        public MethodInfo MethodInfo;
        public ComponentReference ComponentReference;
    }

    public class ComponentReference
    {
        public Type Type;
        public Component Component;
    }

    public class InspectorPropertyData
    {
        public PropertyValue PropertyValue;
    }

    /// <summary>A stored property value; for resources the guid (or list of guids).</summary>
    public class PropertyValue
    {
        public object Value;
        public string ResourceGuid;
        public List<string> ResourceGuids;

        /// <summary>The value, or with an index the array element at it (null past the end).</summary>
        public object GetPropertyRealValue(int index = -1)
        {
            if (index < 0)
            {
                return Value;
            }
            return Value is IList list && index < list.Count ? list[index] : null;
        }
    }

    /// <summary>A text in the platform's languages.</summary>
    public class I18n
    {
        public string en;
        public string ru;

        public string GetCurrentLocale() => Settings.Instance.Language == "ru" && !string.IsNullOrEmpty(ru) ? ru : en ?? ru;
        public bool IsEmpty() => string.IsNullOrEmpty(en) && string.IsNullOrEmpty(ru);

        public bool PartiallyContainsName(string part)
            => new[] { en, ru }.Any(x => x != null && x.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0);
    }

    /// <summary>
    /// Marks a component's property (a field in the inspector) or parameterless method (a button)
    /// with its shown name; on a component class it names the component and gives the id used
    /// in its property names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method)]
    public class EvvavoInspectorAttribute : Attribute
    {
        public readonly I18n LocalizedName;
        public string Id = "0";
        public EvvavoInspectorAttribute(string en, string ru = null) => LocalizedName = new I18n { en = en, ru = ru };
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EvvavoInspectorRangeAttribute : Attribute
    {
        public readonly float MinValue, MaxValue;
        public EvvavoInspectorRangeAttribute(float min, float max) { MinValue = min; MaxValue = max; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EvvavoTextAreaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class WarningTooltipAttribute : Attribute
    {
        public readonly I18n LocalizedNames;
        public WarningTooltipAttribute(string en, string ru = null) => LocalizedNames = new I18n { en = en, ru = ru };
    }

    /// <summary>The shown name of an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ItemAttribute : Attribute
    {
        public readonly I18n LocalizedNames;
        public ItemAttribute(string en, string ru = null) => LocalizedNames = new I18n { en = en, ru = ru };
    }

    public static class LocalizationUtils
    {
        public static I18n GetI18n(Type type) => type.GetCustomAttribute<EvvavoInspectorAttribute>()?.LocalizedName ?? new I18n { en = type.Name };
    }

    public static class TypeEx
    {
        public static bool ImplementInterface(this Type type, Type interfaceType) => interfaceType.IsAssignableFrom(type);
    }

    // Resource kinds loaded when first used; the inspector gives them a resource picker. Each holds the loaded resource.
    public class TextureOnDemand : UnityEngine.Object { public Texture2D Texture; }
    public class SpriteOnDemand : UnityEngine.Object { public Sprite Sprite; }
    public class AudioClipOnDemand : UnityEngine.Object { public AudioClip AudioClip; }
    public class VideoOnDemand : UnityEngine.Object { public EvvavoVideoClip VideoClip; }
    public class EvvavoVideoClip : UnityEngine.Object { }
}

namespace Evvavo
{
    /// <summary>One selected object's property as a field edits it, with the values for undo.</summary>
    public class InspectorPropertyInfo
    {
        public readonly ObjectController Controller;
        public readonly InspectorProperty Property;
        public readonly int ControllerId;
        public object PreModifyValue;
        public object PreviousValue;

        public InspectorPropertyInfo(ObjectController controller, InspectorProperty property)
        {
            Controller = controller;
            Property = property;
            ControllerId = controller.Id;
        }
    }

    public class ChangeArrayMember
    {
        public object Value;
        public Type ValueType;
        public int Index;
    }

    public class CreateArrayMember
    {
        public object NewMember;
        public int Index;
    }

    public class RemoveArrayMember
    {
        public List<int> Indices;
    }
}

namespace Evvavo
{
    public static class I18nExtensions
    {
        public static string LocalizedString(this I18n names) => names?.GetCurrentLocale();
    }
}
