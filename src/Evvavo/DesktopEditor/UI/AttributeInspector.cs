/*
 * Builds an inspector panel for one wrapped type out of prefab fields. Each Add method clones a
 * prefab under Body and initialises the field component on the clone with the given properties and
 * controllers. It then renames the clone after the first property or method and its prefab.
 * SetWrapperNameByType fills the title label with a localized type name, or the plain type name
 * when there is no translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using TMPro;
using UnityEngine;
using Evvavo.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class AttributeInspector : MonoBehaviour
    {
        [Header("Structure")]
        public RectTransform Header;
        /// <summary>
        /// Parent for every field or button the Add methods create, in the order the calls are
        /// made.
        /// </summary>
        public RectTransform Body;

        public TextMeshProUGUI WrapperName;

        [Header("Properties")]
        public GameObject TextField;
        public GameObject TextAreaField;
        public GameObject ResourceField;
        public GameObject BoolField;
        public GameObject ColorField;
        public GameObject EnumField;
        public GameObject ArrayField;
        public GameObject Vector2Field;
        public GameObject Vector3Field;
        public GameObject RangeField;

        [Header("Methods")]
        public GameObject MethodButton;

        /// <summary>
        /// Each Add method takes the same three steps: clone the prefab under Body, Init its
        /// component with the properties and controllers (passing false and -1 as given), then
        /// rename the clone. The prefab must carry the component type fetched here, otherwise
        /// GetComponent returns null.
        /// </summary>
        public void AddTextField(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers)
        {
            var gameObject = Instantiate(TextField, Body);
            var property = gameObject.GetComponent<TextPropertyField>();
            property.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(property, TextField, inspectorProperties);
        }

        public void AddRangeField(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers, float minValue, float maxValue)
        {
            var gameObject = Instantiate(RangeField, Body);
            var rangeProperty = gameObject.GetComponent<RangePropertyField>();
            // The bounds are set before Init, so they are already in place when Init runs with the
            // properties.
            rangeProperty.InitRange(minValue, maxValue);
            rangeProperty.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(rangeProperty, RangeField, inspectorProperties);
        }

        public void AddTextAreaField(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers)
        {
            var gameObject = Instantiate(TextAreaField, Body);
            // The text area prefab uses the same TextPropertyField component as the single-line
            // field, so only the prefab differs.
            var property = gameObject.GetComponent<TextPropertyField>();
            property.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(property, TextAreaField, inspectorProperties);
        }

        public void AddResourceField(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers)
        {
            var gameObject = Instantiate(ResourceField, Body);
            var resourceProperty = gameObject.GetComponent<ResourcePropertyField>();
            resourceProperty.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(resourceProperty, ResourceField, inspectorProperties);
        }

        public void AddBoolField(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers)
        {
            var gameObject = Instantiate(BoolField, Body);
            var boolProperty = gameObject.GetComponent<BoolPropertyField>();
            boolProperty.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(boolProperty, BoolField, inspectorProperties);
        }

        public void AddColorField(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers)
        {
            var gameObject = Instantiate(ColorField, Body);
            var property = gameObject.GetComponent<ColorPropertyField>();
            property.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(property, ColorField, inspectorProperties);
        }

        public void AddEnumField(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers)
        {
            var gameObject = Instantiate(EnumField, Body);
            var property = gameObject.GetComponent<EnumPropertyField>();
            property.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(property, EnumField, inspectorProperties);
        }

        public void AddArrayField(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers)
        {
            var gameObject = Instantiate(ArrayField, Body);
            var property = gameObject.GetComponent<ArrayPropertyField>();
            property.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(property, ArrayField, inspectorProperties);
        }
        
        public void AddVector2Field(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers)
        {
            var gameObject = Instantiate(Vector2Field, Body);
            var property = gameObject.GetComponent<Vector2PropertyField>();
            property.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(property, Vector2Field, inspectorProperties);
        }
        
        public void AddVector3Field(List<InspectorProperty> inspectorProperties, List<ObjectController> controllers)
        {
            var gameObject = Instantiate(Vector3Field, Body);
            var property = gameObject.GetComponent<Vector3PropertyField>();
            property.Init(inspectorProperties, controllers, false, -1);
            SetupGameObjectName(property, Vector3Field, inspectorProperties);
        }

        /// <summary>
        /// Method buttons take no controllers and receive only the method list.
        /// </summary>
        public void AddMethodButton(List<InspectorMethod> inspectorMethods)
        {
            var gameObject = Instantiate(MethodButton, Body);
            var property = gameObject.GetComponent<InspectorMethodButton>();
            property.Init(inspectorMethods);
            SetupGameObjectName(property, MethodButton, inspectorMethods);
        }

        /// <summary>
        /// Uses the localized name when the type has a non-empty translation for the current
        /// locale, and the plain type name otherwise. For example, a type named LightSource with no
        /// translation shows LightSource.
        /// </summary>
        public void SetWrapperNameByType(Type type)
        {
            var wrapperName = type.Name;
            var i18n = LocalizationUtils.GetI18n(type);

            if (!i18n.IsEmpty())
            {
                var localizedName = i18n.GetCurrentLocale();
                if (!string.IsNullOrEmpty(localizedName))
                {
                    WrapperName.text = localizedName;
                    return;
                }
            }

            WrapperName.text = wrapperName;
        }

        /// <summary>
        /// Names the clone after the first property only: property Speed with prefab TextField
        /// gives "Speed [TextField]". The list needs at least one entry, since FirstOrDefault
        /// yields null on an empty list.
        /// </summary>
        private static void SetupGameObjectName(Component monoBehaviour, UnityEngine.Object origin, IEnumerable<InspectorProperty> inspectorProperties)
        {
            monoBehaviour.gameObject.name = $"{inspectorProperties.FirstOrDefault().PropertyInfo.Name} [{origin.name}]";
        }

        /// <summary>
        /// Method buttons follow the same naming rule, using the first method's name and the prefab
        /// name.
        /// </summary>
        private static void SetupGameObjectName(Component monoBehaviour, UnityEngine.Object origin, IEnumerable<InspectorMethod> inspectorMethods)
        {
            monoBehaviour.gameObject.name = $"{inspectorMethods.FirstOrDefault().MethodInfo.Name} [{origin.name}]";
        }
    }
}
