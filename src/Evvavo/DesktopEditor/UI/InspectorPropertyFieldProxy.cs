/*
 * Routes a value change to a live InspectorPropertyField in the scene found by item name, so a
 * static method can serve as the change callback instead of a reference to one field instance.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Evvavo.DesktopEditor.UI
{
    public static class InspectorPropertyFieldProxy
    {
        private static InspectorPropertyField GetActualInspectorPropertyField(string name, int arrayIndex = -1)
        {
            return UnityEngine.Object.FindObjectsOfType<InspectorPropertyField>().FirstOrDefault(x => x.ItemName == name && x.ArrayIndex == arrayIndex);
        }

        public static void InvokeInspectorPropertyFieldCallback(string name, object value, int index)
        {
            // The lookup uses the default array index of -1, so only fields with ArrayIndex -1
            // match. The index argument goes only to the callback, and nothing happens if no field
            // matches.
            InspectorPropertyField inspectorProperty = GetActualInspectorPropertyField(name);

            if (inspectorProperty)
            {
                inspectorProperty.ModifyPropertyCallback(value, index);
            }
        }
    }
}
