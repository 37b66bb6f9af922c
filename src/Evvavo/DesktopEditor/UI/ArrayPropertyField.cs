/*
 * Builds and maintains the inspector UI for an array or list property: one child field per
 * element, placed under ArrayContainer, plus add and remove buttons. InitCustomPropertyField picks
 * a prefab from the AttributeInspector by element type and fills the children from the stored
 * data, either from values or, for resource types, from GUID strings. The plus and minus handlers
 * never touch the children directly; they run a ModifyPropertyCommand and record the inverse edit
 * in PreModifyValue. The command's callback, ModifyPropertyCallback, then creates or destroys
 * child fields, renumbers them from their sibling order and queues a layout rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DesperateDevs.Utils;
using Newtonsoft.Json.Linq;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.Commands;
using Evvavo.DesktopEditor.Commands;
using Object = UnityEngine.Object;

namespace Evvavo.DesktopEditor.UI
{
    public sealed class ArrayPropertyField : InspectorPropertyField
    {
        [SerializeField]
        private AttributeInspector _attributeInspector;

        [SerializeField]
        private Button _plusButton;

        [SerializeField]
        private Button _minusButton;

        /// <summary>
        /// Prefab cloned for each element; ResourceField here means elements are stored as GUID
        /// strings in ResourceGuids rather than as values.
        /// </summary>
        private GameObject _itemFieldProto;
        private Type _itemType;
        private bool _isResource;

        public Selectable ArrayContainer;

        /// <summary>
        /// Child fields in array order; may briefly disagree with sibling order after an insert,
        /// until ModifyPropertyCallback re-sorts it.
        /// </summary>
        private List<InspectorPropertyField> _propertyFields = new List<InspectorPropertyField>();
        /// <summary>
        /// First selected property; element values and GUIDs are read only from it.
        /// </summary>
        private InspectorPropertyInfo Info => Infos.FirstOrDefault();

        #region lifecycle

        private void Start()
        {
            _plusButton.onClick.AddListener(PlusButtonClick);
        }

        protected override void InitCustomPropertyField()
        {
            // With more than one selected object no child fields are built; PlusButtonClick then
            // resolves the item type and prefab lazily.
            if (Infos.Count > 1)
            {
                return;
            }

            Type arrayType = Infos.First().Property.PropertyInfo.PropertyType;

            _itemType = null;
            if (arrayType.IsArray)
            {
                _itemType = arrayType.GetElementType();
            }
            else if (arrayType.ImplementsInterface<IList>())
            {
                // Generic lists use their first type argument; a non-generic IList leaves
                // _itemType null.
                _itemType = arrayType.GetGenericArguments().FirstOrDefault();
            }

            _itemFieldProto = GetProtoFieldObject(_itemType);

            // Reference comparison with the inspector's resource prefab decides which storage,
            // GUIDs or values, every later step uses.
            _isResource = _itemFieldProto == _attributeInspector.ResourceField;

            if (_isResource == false)
            {
                InitArrayFields();
            }
            else
            {
                InitResourceArrayFields();
            }
        }

        #endregion lifecycle

        private void InitArrayFields()
        {
            InspectorPropertyData data = Info.Property.Data;

            if (data == null)
            {
                return;
            }

            // Values deserialized from JSON arrive as a JArray and are turned into a plain IList
            // before use.
            if (data.PropertyValue.Value is JArray jArray)
            {
                PropertyValue = (IList) jArray.ToObject(typeof(IList));
            }
            else
            {
                PropertyValue = (IList) data.PropertyValue.Value;
            }

            if (PropertyValue == null)
            {
                return;
            }

            // Writes the converted list back to every selected controller, so each holds the same
            // IList instance the child fields index into.
            foreach (InspectorPropertyInfo info in Infos)
            {
                info.Controller.SetInspectorPropertyValue(info.Property.Name, PropertyValue, false, false);
            }

            for (int i = 0; i < ((IList) PropertyValue).Count; i++)
            {
                AddNewItemField(i);
            }
        }

        private void InitResourceArrayFields()
        {
            List<string> resourceGuids = Info.Property.Data?.PropertyValue?.ResourceGuids;

            if (resourceGuids == null)
            {
                return;
            }

            for (var i = 0; i < resourceGuids.Count; i++)
            {
                string guid = resourceGuids[i];
                // Resource elements get their GUID string as the field value; resolving it to an
                // asset is left to the resource field.
                AddNewItemField(i).FieldValue = guid;
            }
        }

        private InspectorPropertyField AddNewItemField(int index)
        {
            // The minus button is cloned into each item so every element has its own remove
            // control.
            GameObject instance = Instantiate(_itemFieldProto, ArrayContainer.transform);
            InspectorPropertyField field = instance.GetComponent<InspectorPropertyField>();
            List<InspectorProperty> inspectorProperties = Infos.Select(x => x.Property).ToList();
            List<ObjectController> controllers = Infos.Select(x => x.Controller).ToList();
            field.Init(inspectorProperties, controllers, true, index);
            // Label is the localized ARRAY_ELEMENT text plus the index, e.g. index 2 gives the
            // element label followed by 2.
            field.PropertyName.text = $"{LanguageManager.Instance.GetTextValue("ARRAY_ELEMENT")} {index}";
            var minusButtonInstance = Instantiate(_minusButton.gameObject, field.transform);
            ArrayMinusButton arrayMinusButton = minusButtonInstance.GetComponent<ArrayMinusButton>();
            // The cloned template button is explicitly activated, since it may be inactive in the
            // prefab.
            arrayMinusButton.gameObject.SetActive(true);

            _propertyFields.Add(field);
            // The field is appended to the list but inserted at position index in the hierarchy;
            // ModifyPropertyCallback later re-sorts the list by sibling index.
            field.transform.SetSiblingIndex(index);

            return field;
        }

        #region handlers

        private void PlusButtonClick()
        {
            // New elements are always appended: with 3 fields the new index is 3.
            int index = _propertyFields.Count;

            if (_itemType == null)
            {
                _itemType = GetItemType();
            }

            if (_itemFieldProto == null)
            {
                _itemFieldProto = GetProtoFieldObject(_itemType);
            }

            // Value elements start from a type default from GetNewDummyMember; resource elements
            // start empty (null).
            var modifyArrayCommand = new CreateArrayMember
            {
                NewMember = _isResource ? null : GetNewDummyMember(_itemType),
                Index = index
            };

            // The inverse edit, removing that same index, is stored as the pre-modify value for
            // the command.
            Info.PreModifyValue = new RemoveArrayMember
            {
                Indices = new List<int>{index}
            };

            ICommand command = new ModifyPropertyCommand(Infos, modifyArrayCommand, InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback, _isResource, true, true, -1, true);
            command.Execute();
        }

        public void MinusButtonClick(int indexToRemove)
        {
            var modifyArrayCommand = new RemoveArrayMember
            {
                Indices = new List<int> {indexToRemove}
            };

            // Stores the element being removed together with its index, so the inverse
            // CreateArrayMember re-inserts the same value or GUID at the same position.
            Info.PreModifyValue = new CreateArrayMember
            {
                NewMember = _isResource
                    ? Info.Property.Data.PropertyValue.ResourceGuids[indexToRemove]
                    : ((IList)Info.Property.Data.PropertyValue.Value)[indexToRemove],
                Index = indexToRemove
            };

            ICommand command = new ModifyPropertyCommand(Infos, modifyArrayCommand, InspectorPropertyFieldProxy.InvokeInspectorPropertyFieldCallback, _isResource, true, true, this.ArrayIndex, true);
            command.Execute();
        }

        #endregion handlers

        private void RemovePropertyFieldMember(int index)
        {
            GameObject gameObjectToRemove = _propertyFields[index].gameObject;
            _propertyFields.RemoveAt(index);
            // DestroyImmediate removes the object from the hierarchy at once, so the sibling
            // indices read later in the same callback no longer count it; a deferred Destroy would
            // leave it in place until the end of the frame.
            DestroyImmediate(gameObjectToRemove);
        }

        #region Utility

        /// <summary>
        /// Default value for a newly added element: the first value Enum.GetValues returns for
        /// enums, white for Color, boxed int 0 for types TypeIsNumeric accepts, float 0 for
        /// floating-point types, empty string, zero vectors and rects, identity Quaternion, and
        /// null for any other type.
        /// </summary>
        private static object GetNewDummyMember(Type itemType)
        {
            if (itemType.IsEnum)
            {
                return Enum.GetValues(itemType).GetValue(0);
            }

            switch (itemType)
            {
                case Type _ when itemType == typeof(Color):
                    return Color.white;
                case Type _ when itemType == typeof(Boolean):
                    return false;
                case Type _ when itemType.TypeIsNumeric():
                    return new int();
                case Type _ when itemType.TypeIsFloatingPointNumeric():
                    return new float();
                case Type _ when itemType == typeof(String):
                    return string.Empty;
                case Type _ when itemType == typeof(Vector2):
                    return new Vector2();
                case Type _ when itemType == typeof(Vector2Int):
                    return new Vector2Int();
                case Type _ when itemType == typeof(Vector3):
                    return new Vector3();
                case Type _ when itemType == typeof(Vector3Int):
                    return new Vector3Int();
                case Type _ when itemType == typeof(Vector4):
                    return new Vector4();
                case Type _ when itemType == typeof(Quaternion):
                    return Quaternion.identity;
                case Type _ when itemType == typeof(Rect):
                    return new Rect();
                case Type _ when itemType == typeof(RectInt):
                    return new RectInt();
                case Type _ when itemType == typeof(RectOffset):
                    return new RectOffset();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Chooses the prefab for an element type; every type not listed, including numbers and
        /// strings, falls back to TextField.
        /// </summary>
        private GameObject GetProtoFieldObject(Type itemType)
        {
            if (itemType.IsEnum)
            {
                return _attributeInspector.EnumField;
            }

            switch (itemType)
            {
                case Type _ when itemType == typeof(GameObject):
                case Type _ when itemType == typeof(Texture):
                case Type _ when itemType == typeof(Sprite):
                case Type _ when itemType == typeof(TextureOnDemand):
                case Type _ when itemType == typeof(SpriteOnDemand):
                case Type _ when itemType == typeof(TextAsset):
                case Type _ when itemType == typeof(AudioClip):
                case Type _ when itemType == typeof(AudioClipOnDemand):
                case Type _ when itemType == typeof(EvvavoVideoClip):
                case Type _ when itemType == typeof(VideoOnDemand):
                    return _attributeInspector.ResourceField;
                case Type _ when itemType == typeof(Color):
                    return _attributeInspector.ColorField;
                case Type _ when itemType == typeof(bool):
                    return _attributeInspector.BoolField;
                case Type _ when itemType == typeof(Vector2):
                case Type _ when itemType == typeof(Vector2Int):
                    return _attributeInspector.Vector2Field;
                case Type _ when itemType == typeof(Vector3):
                case Type _ when itemType == typeof(Vector3Int):
                    return _attributeInspector.Vector3Field;
                default:
                    return _attributeInspector.TextField;
            }
        }

        #endregion Utility

        #region virtual functions

        /// <summary>
        /// Intentionally empty: this field changes the array only through the plus and minus
        /// commands, not through a value of its own.
        /// </summary>
        protected override void SetFieldValue(object value)
        {
        }

        #endregion virtual functions

        #region callback

        public override void ModifyPropertyCallback(object value, int index)
        {
            if (value is RemoveArrayMember modifyArray)
            {
                // Indices are removed from last to first so earlier removals do not shift the
                // later ones: for {1, 3}, index 3 goes first, then 1.
                for (int i = modifyArray.Indices.Count - 1; i >= 0; i--)
                {
                    int indexToRemove = modifyArray.Indices[i];
                    RemovePropertyFieldMember(indexToRemove);
                }
            }
            else if (value is CreateArrayMember createArrayMemberValue)
            {
                AddNewItemField(createArrayMemberValue.Index);
            }

            // A non-negative index forwards the value to that child so it can refresh its own
            // display.
            if (index != -1)
            {
                _propertyFields[index].ModifyPropertyCallback(value, -1);
            }

            // Each child takes its index and label from its sibling position; e.g. inserting at 1
            // among fields 0..2 turns the old fields 1 and 2 into 2 and 3.
            foreach (InspectorPropertyField propertyField in _propertyFields)
            {
                int childIndex = propertyField.transform.GetSiblingIndex();
                propertyField.ArrayIndex = childIndex;
                propertyField.PropertyName.text = $"{LanguageManager.Instance.GetTextValue("ARRAY_ELEMENT")} {childIndex}";
            }

            // переупорядочиваем внутренний список полей
            _propertyFields = _propertyFields.OrderBy(field => field.transform.GetSiblingIndex()).ToList();

            // Unity cannot start a coroutine on an inactive object, so the layout rebuild is only
            // queued while the field is shown.
            if (gameObject && gameObject.activeInHierarchy)
            {
                StartCoroutine(RebuildLayoutOnNextFrame());
            }
        }

        #endregion

        /// <summary>
        /// Same element-type rule as InitCustomPropertyField, used when that method exited early.
        /// </summary>
        private Type GetItemType()
        {
            var arrayType = Infos.First().Property.PropertyInfo.PropertyType;

            if (arrayType.IsArray)
            {
                return arrayType.GetElementType();
            }
            else if (arrayType.ImplementsInterface<IList>())
            {
                return arrayType.GetGenericArguments().FirstOrDefault();
            }

            return null;
        }

        private void OnDisable()
        {
            // Drops any pending layout rebuild when the field is hidden.
            StopAllCoroutines();
        }
    }
}
