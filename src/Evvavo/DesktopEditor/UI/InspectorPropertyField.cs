/*
 * Base class for one row of the object inspector, which edits a single property across one or more
 * selected objects at once. Init pairs each inspector property with its controller by index into
 * Infos. It then reads the shared stored value through LoadValue and hands it to the subclass via
 * InitializeValue and ModifyPropertyCallback, before InitCustomPropertyField wires up the
 * subclass's own controls. Subclasses supply SetFieldValue, which the public FieldValue setter
 * routes to, and ModifyPropertyCallback, which redisplays a value. A field can stand for one
 * element of an array or list property, and then ArrayIndex selects that element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.Commands;

// ReSharper disable once CheckNamespace
namespace Evvavo.DesktopEditor.UI
{
    public abstract class InspectorPropertyField : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI PropertyName;
        public string ItemName;

        public bool IsArrayMember;
        /// <summary>
        /// Stays -1 when the field is not an array member; it is passed to GetPropertyRealValue and
        /// to the modify commands as the element index.
        /// </summary>
        public int ArrayIndex = -1;
        
        /// <summary>
        /// Offsets used by InitWarningTooltip: the title's right edge is pulled in by the title
        /// offset, and the icon is shifted left by the X offset and up by the Y offset from its
        /// anchor.
        /// </summary>
        public float OffsetPositionWarningIconY;
        public float OffsetPositionWarningIconForTitle = 16f;
        public float OffsetPositionWarningIconX = 11f;

        public Vector2 WarningIconAnchorMax = new Vector2(0.52f, 0.5f);
        public Vector2 WarningIconAnchorMin = new Vector2(0.52f, 0.5f);

        private static Sprite _warningIcon;
        
        /// <summary>
        /// Loaded from Resources on first use; the Unity null check also reloads it if the loaded
        /// sprite has been destroyed.
        /// </summary>
        public static Sprite WarningIcon
        {
            get
            {
                if (!_warningIcon)
                {
                    _warningIcon = Resources.Load<Sprite>("Icons/WarningTooltipIcon");
                }

                return _warningIcon;
            }
        }

        /// <summary>
        /// One entry per edited object, each pairing its controller with its inspector property;
        /// built in Init.
        /// </summary>
        protected HashSet<InspectorPropertyInfo> Infos;
        /// <summary>
        /// The value currently shown; null stands for mixed or missing values.
        /// </summary>
        protected object PropertyValue;

        /// <summary>
        /// Reading gives the shown value; writing goes through the subclass's SetFieldValue, which
        /// may reject the value or issue a command.
        /// </summary>
        public object FieldValue
        {
            get
            {
                return PropertyValue;
            }
            set
            {
                SetFieldValue(value);
            }
        }
        protected abstract void SetFieldValue(object value);
        
        /// <summary>
        /// Unity calls this when the component is added or reset in the editor; it finds the title
        /// text even on inactive children.
        /// </summary>
        protected virtual void Reset()
        {
            PropertyName = GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
        }

        protected abstract void InitCustomPropertyField();

        /// <summary>
        /// Adds a 16 by 16 warning icon beside the title, kept out of any layout group because
        /// ignoreLayout is set, and narrows the title so the two don't overlap. Hovering the icon
        /// shows tooltipText through TooltipHandler.
        /// </summary>
        public void InitWarningTooltip(string tooltipText)
        {
            var icon = new GameObject("WarningIcon");
            
            var iconLayout = icon.AddComponent<LayoutElement>();
            iconLayout.ignoreLayout = true;
            
            var iconImage = icon.AddComponent<Image>();
            iconImage.sprite = WarningIcon;
            
            var tooltipHandler = icon.AddComponent<TooltipHandler>();
            tooltipHandler.Text = tooltipText;

            // Parented to the title's parent, then its local transform is reset so that it lands
            // on the anchors set below.
            icon.transform.parent = PropertyName.transform.parent;
            icon.transform.localPosition = Vector3.zero;
            icon.transform.localScale = Vector3.one;
            icon.transform.localRotation = Quaternion.identity;

            var rectTransform = PropertyName.rectTransform;
            
            var offsetMax = rectTransform.offsetMax;
            // With the default of 16, the title's right edge sits 16 units left of its right
            // anchor, leaving room for the icon.
            offsetMax.x = -OffsetPositionWarningIconForTitle;
            PropertyName.rectTransform.offsetMax = offsetMax;

            var iconRectTransform = icon.GetComponent<RectTransform>();
            iconRectTransform.sizeDelta = Vector2.one * 16;
            
            iconRectTransform.anchorMax = WarningIconAnchorMax;
            iconRectTransform.anchorMin = WarningIconAnchorMin;
            iconRectTransform.pivot = new Vector2(0.5f, 0.5f);

            // With the defaults, the icon centre sits 11 units left of 52% of the parent's width,
            // at mid height.
            iconRectTransform.anchoredPosition = new Vector2(-OffsetPositionWarningIconX, OffsetPositionWarningIconY);
        }
        
        /// <summary>
        /// inspectorProperties and controllers must line up by index, and controllers needs at
        /// least as many entries; the first property supplies the name, the label and the warning
        /// attribute. Values load before InitCustomPropertyField, so the first display happens
        /// before the subclass attaches its listeners.
        /// </summary>
        public void Init(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers, bool isArray = false, int index = -1)
        {
            IsArrayMember = isArray;
            ArrayIndex = index;

            ItemName = inspectorProperties[0].Name;

            PropertyName.text = inspectorProperties[0].LocalizedName.GetCurrentLocale();

            Infos = new HashSet<InspectorPropertyInfo>();

            for (int i = 0; i < inspectorProperties.Count; i++)
            {
                Infos.Add(new InspectorPropertyInfo(controllers[i], inspectorProperties[i]));
            }

            gameObject.SetActive(true);

            PrepareForValueLoading();

            LoadValue();

            InitCustomPropertyField();

            // Array elements get no warning icon; only the whole property's row does.
            if (IsArrayMember) return;
            
            var warningTooltipAttribute = inspectorProperties[0].PropertyInfo
                .GetCustomAttributes<WarningTooltipAttribute>(true)
                .FirstOrDefault();
            
            if (warningTooltipAttribute != null)
            {
                InitWarningTooltip(warningTooltipAttribute.LocalizedNames.GetCurrentLocale());
            }
        }

        protected virtual void PrepareForValueLoading()
        {

        }

        /// <summary>
        /// Shows null when the selected objects disagree. Otherwise it shows the first object's
        /// stored value, or, when that object has no stored data, the type's default: 0 for an int,
        /// null for a reference type.
        /// </summary>
        protected virtual void LoadValue()
        {
            if (!ValuesAreEqual())
            {
                InitializeValue(null);
                return;
            }
            
            InspectorPropertyInfo info = Infos.First();

            if (info.Property.Data != null)
            {
                InitializeValue(info.Property.Data.PropertyValue.GetPropertyRealValue(ArrayIndex));
            }
            else
            {
                if (info.Property.PropertyInfo.PropertyType.IsValueType)
                {
                    InitializeValue(Activator.CreateInstance(info.Property.PropertyInfo.PropertyType));
                }
                else
                {
                    InitializeValue(null);
                }
            }
        }
        
        /// <summary>
        /// Compares the values as strings, so two objects holding 3 count as equal, and an object
        /// with no data counts as null. It stops at the second distinct string; with no entries it
        /// returns true.
        /// </summary>
        protected bool ValuesAreEqual()
        {
            var values = new HashSet<string>();
                
            foreach (InspectorPropertyInfo info in Infos)
            {
                values.Add(info.Property.Data?.PropertyValue.GetPropertyRealValue(ArrayIndex)?.ToString());
                
                if (values.Count != 1)
                {
                    return false;
                }
            }

            return true;
        }
        
        protected virtual void InitializeValue(object value)
        {
            ModifyPropertyCallback(value, -1);
        }
        
        /// <summary>
        /// Snapshots each object's current stored value as PreModifyValue, the baseline that later
        /// edits compare against.
        /// </summary>
        protected void UpdateInfosStartValues()
        {
            foreach (InspectorPropertyInfo info in Infos)
            {
                info.PreModifyValue = info.Property.Data?.PropertyValue.GetPropertyRealValue(ArrayIndex);
            }
        }
        
        /// <summary>
        /// Element type of the property: T for T[], or the single generic argument for a type such
        /// as List&lt;T&gt;; Single throws if there is not exactly one.
        /// </summary>
        protected Type GetArrayPropertyType()
        {
            PropertyInfo propertyInfo = Infos.First().Property.PropertyInfo;
            return propertyInfo.PropertyType.IsArray ? propertyInfo.PropertyType.GetElementType() : propertyInfo.PropertyType.GetGenericArguments().Single();
        }

        public abstract void ModifyPropertyCallback(object value, int index = -1);
        
        /// <summary>
        /// Coroutine that rebuilds layouts under the nearest parent CanvasGroup, found even when
        /// inactive, one frame later and again on the frame after that.
        /// </summary>
        public IEnumerator RebuildLayoutOnNextFrame()
        {
            yield return null;
            UiUtils.RebuildLayouts(gameObject.GetComponentInParent<CanvasGroup>(true));
            yield return null;
            UiUtils.RebuildLayouts(gameObject.GetComponentInParent<CanvasGroup>(true));
        }

        /// <summary>
        /// True only for array members given a whole collection; strings are excluded because they
        /// are enumerable too.
        /// </summary>
        public bool ValueIsArray(object value)
        {
            return IsArrayMember && value != null && !(value is string) && value.GetType().ImplementInterface(typeof(IEnumerable));
        }
    }
}
