/*
 * Moves a group of objects under a new parent, or among the scene's root objects when there is
 * none, at a position chosen by the drop action. It stores each object's old parent, index and
 * LockChildren flag so Undo can put every object back. Execute places the objects side by side
 * from the computed index, in list order.
 */
using System.Collections.Generic;
using System.Linq;
using Evvavo.DesktopEditor.Commands;
using Evvavo.WWW;

namespace Evvavo.Commands
{
	public class SetParentCommand : Command
	{
		private readonly int _newParentId;
		private readonly Dictionary<int, int> _oldParents;
		private readonly Dictionary<int, int> _oldIndexes;
		private readonly Dictionary<int, bool> _oldLockChildren;
		private readonly int _index;
		
		public SetParentCommand(List<ObjectController> children, ObjectController newParent, ObjectController dropTarget, HierarchyDropAction dropAction)
		{
			// -1 is stored when there is no new parent.
			_newParentId = newParent?.Id ?? -1;
			
			// The moved objects are left out of the sibling list, so the index counts only the
			// siblings that stay: with siblings A, B, C and B dropped after C, the list is A, C
			// and the index becomes 2.
			List<ObjectController> newParentChildren = (newParent != null ? newParent.Children : GameStateData.GetRootObjectsScene()).Except(children).ToList();
			// The new parent is removed from the moved objects so it is never made its own child.
			List<ObjectController> objects = children.Where(x => x != newParent).ToList();
			
			switch (dropAction)
			{
				case HierarchyDropAction.SetLastChild:
					_index = newParentChildren.Count;
					break;
				case HierarchyDropAction.SetNextSibling:
					_index = newParentChildren.IndexOf(dropTarget) + 1;
					break;
				case HierarchyDropAction.SetPrevSibling:
					_index = newParentChildren.IndexOf(dropTarget);
					break;
			}
			
			_oldParents = new Dictionary<int, int>();
			_oldIndexes = new Dictionary<int, int>();
			_oldLockChildren = new Dictionary<int, bool>();
			foreach (var obj in objects)
			{
				_oldParents.Add(obj.Id, obj.ParentId);
				_oldIndexes.Add(obj.Id, obj.Index);
				_oldLockChildren.Add(obj.Id, obj.LockChildren);
			}
			
			SaveObjects(objects);
			
			CommandsManager.AddCommand(this);
		}
		
		protected override void Execute()
		{
			List<ObjectController> objects = GetObjects();
			if (objects == null) return;

			foreach (var obj in objects)
			{
				obj.Index = -1;
			}

			int index = _index;
			
			foreach (var obj in objects)
			{
				var newParent = GameStateData.GetObjectControllerInSceneById(_newParentId);
				obj.SetParent(newParent, index, false);
				// The objects take consecutive positions: with _index 2 and three objects they
				// land at 2, 3 and 4.
				index++;
			}
			
			ProjectData.OnParentChangedObjects(objects);
			ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
		}
		
		protected override void Undo()
		{
			List<ObjectController> objects = GetObjects();
			if (objects == null) return;

			foreach (var obj in objects)
			{
				var oldParent = GameStateData.GetObjectControllerInSceneById(_oldParents[obj.Id]);
				// LockChildren is restored before SetParent runs for that object.
				obj.LockChildren = _oldLockChildren[obj.Id];
				obj.SetParent(oldParent, _oldIndexes[obj.Id], false);
			}
			
			ProjectData.OnParentChangedObjects(objects);
			ProjectData.ObjectsAreChanged = true;
            ProjectData.OnSceneObjectsChanged();
		}
	}
}
