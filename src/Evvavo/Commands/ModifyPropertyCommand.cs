/*
 * Records, for each scene object id, the property name and its value before the change, so one
 * shared new value can be applied on Execute and the recorded values put back on Undo. Both
 * directions then hand a single value to the optional callback and mark the project's objects as
 * changed. Unless told not to, the constructor registers the command with CommandsManager itself.
 */
using System.Collections.Generic;
using System.Linq;
using Evvavo.DesktopEditor.Commands;

namespace Evvavo.Commands
{
	public class ModifyPropertyCommand : Command
	{
		private readonly bool _isResource;
		private readonly System.Action<string, object, int> _callback;
		private object _newValue;

		private readonly Dictionary<int, string> _properties;
		private readonly Dictionary<int, object> _oldValues;
		private readonly bool _isArrayMember;

		private readonly int _arrayIndex;

        private readonly bool _updateInspectorController;
		
		public ModifyPropertyCommand(IEnumerable<InspectorPropertyInfo> infos, object newValue, System.Action<string, object, int> callback = null, 
			bool isResource = false, 
			bool addCommand = true,
			bool isArrayMember = false,
			int index = -1,
            bool updateInspectorController = true)
		{
			_oldValues = new Dictionary<int, object>();
			_properties = new Dictionary<int, string>();
			foreach (InspectorPropertyInfo propertyInfo in infos)
			{
				// When addCommand is false, PreviousValue is kept as the undo value instead of
				// PreModifyValue; a repeated ControllerId makes Dictionary.Add throw.
				_oldValues.Add(propertyInfo.ControllerId, addCommand ? propertyInfo.PreModifyValue : propertyInfo.PreviousValue);
				_properties.Add(propertyInfo.ControllerId, propertyInfo.Property.Name);
			}

			_isArrayMember = isArrayMember;
			_arrayIndex = index;
			_newValue = newValue;
			_isResource = isResource;
			_callback = callback;
			_updateInspectorController = updateInspectorController;

			// Registration comes last, after every field is set.
			if (addCommand)
			{
				CommandsManager.AddCommand(this);
			}
		}

		protected override void Execute()
		{
			if (_updateInspectorController)
			{
				foreach (var (id, propertyName) in _properties)
				{
					var controller = GameStateData.GetObjectControllerInSceneById(id);
					if (controller == null)
					{
						UnityEngine.Debug.LogError($"Object Controller with id {id} was lost");
						// This return ends the whole method, so later controllers stay unchanged
						// and neither the callback nor the change notification runs.
						return;
					}
					
					controller.SetInspectorPropertyValue(propertyName, _newValue, _isResource, _isArrayMember, _arrayIndex);
				}
			}

			// Controllers receive the ChangeArrayMember wrapper itself, while the callback
			// receives only its Value.
			object value = _newValue is ChangeArrayMember member ? member.Value : _newValue;
			
			// Only the first recorded property name is reported, and First throws if no infos were
			// given.
			_callback?.Invoke(_properties.First().Value, value, _arrayIndex);

			ProjectData.ObjectsAreChanged = true;
			ProjectData.OnSceneObjectsChanged();
		}

		protected override void Undo()
		{
			if (_updateInspectorController)
			{
				foreach (var (controllerId, propertyName) in _properties)
				{
					var controller = GameStateData.GetObjectControllerInSceneById(controllerId);
					if (controller == null)
					{
						UnityEngine.Debug.LogError($"Object Controller with id {controllerId} was lost");
						return;
					}
					
					// The old value is found by the controller's own Id, which is the same key the
					// loop came from.
					controller.SetInspectorPropertyValue(propertyName, _oldValues[controller.Id], _isResource, _isArrayMember, _arrayIndex);
				}
			}
			
			// The callback gets one old value only when all recorded values are equal by Equals:
			// objects holding 5 and 5 report 5, while 1 and 2 report null.
			object oldValue = _oldValues.Values.Distinct().Count() > 1 ? null : _oldValues.First().Value;
			
			_callback?.Invoke(_properties.First().Value, oldValue, _arrayIndex);

			ProjectData.ObjectsAreChanged = true;
			ProjectData.OnSceneObjectsChanged();
		}

		/// <summary>
		/// Changes the value used by later Execute calls, such as a redo.
		/// </summary>
		public void SetNewValue(object value)
		{
			_newValue = value;
		}
	}
}
