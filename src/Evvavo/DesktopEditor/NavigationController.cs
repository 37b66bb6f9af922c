/*
 * Moves UI selection with Tab and Shift+Tab among elements registered with a single instance,
 * staying within the selected element's group. Elements are mapped by game object, and each group
 * keeps its elements sorted by an integer priority that must be unique within it. Update finds the
 * current element from the event system's selection, then the neighbour by priority is selected
 * and stored as LastSelectable. Both ends stop rather than wrap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor
{
    public class NavigationController : MonoBehaviour
    {
        /// <summary>
        /// When true, Tab past the last element would go to the first; Shift+Tab ignores it and
        /// always stops at the first.
        /// </summary>
        private const bool CycleNavigation = false;

        /// <summary>
        /// Set by the first instance to awake; any later one removes itself.
        /// </summary>
        public static NavigationController Instance { get; private set; }

        /// <summary>
        /// Set only by Tab navigation, so it stays null until the first Tab.
        /// </summary>
        public Selectable LastSelectable { get; private set; }

        /// <summary>
        /// Finds the current element from the event system's selection; each game object may be
        /// registered only once.
        /// </summary>
        private readonly Dictionary<GameObject, NavigationElement> _gameObjectsToNavigationElements = new Dictionary<GameObject, NavigationElement>();

        /// <summary>
        /// Position in a sorted list is navigation order: priorities 5, 10, 20 give positions 0, 1,
        /// 2.
        /// </summary>
        private readonly Dictionary<NavigationGroup, SortedList<int, NavigationElement>> _navigationGroupsToNavigationElements =
            new Dictionary<NavigationGroup, SortedList<int, NavigationElement>>();

        private void Awake()
        {
            if (Instance && Instance != this)
            {
                // Removes only this component, not its game object.
                Destroy(this);
                return;
            }

            Instance = this;
        }

        private void Update()
        {
            if (!EventSystem.current)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Tab))
            {
                var ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                var alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);

                // Ctrl+Tab and Alt+Tab leave the selection alone.
                if (ctrl || alt)
                {
                    return;
                }

                GameObject currentGameObject = EventSystem.current.currentSelectedGameObject;

                if (!currentGameObject)
                {
                    return;
                }

                // Tab does not move a selection that is not a registered element.
                if (!_gameObjectsToNavigationElements.TryGetValue(currentGameObject, out NavigationElement currentNavigationElement))
                {
                    return;
                }

                bool shiftNavigation = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

                if (shiftNavigation)
                {
                    SelectPreviousNavigationElement(currentNavigationElement);
                }
                else
                {
                    SelectNextNavigationElement(currentNavigationElement);
                }
            }
        }

        private void SelectNextNavigationElement(NavigationElement currentNavigationElement)
        {
            // The element's group must have been registered, or the indexer throws.
            SortedList<int, NavigationElement> navigationElements = _navigationGroupsToNavigationElements[currentNavigationElement.NavigationGroup];

            int nextIndex;
            // Example: with priorities 5, 10, 20 and current 10, index 1 gives 20 next; from 20
            // the selection stays on 20.
            int idx = navigationElements.IndexOfKey(currentNavigationElement.Priority);

            if (idx == navigationElements.Keys.Count - 1)
            {
                nextIndex = CycleNavigation ? 0 : navigationElements.Keys.Count - 1;
            }
            else
            {
                nextIndex = idx + 1;
            }

            // Stored even when the selectable has been destroyed, in which case nothing is
            // selected.
            LastSelectable = navigationElements.Values[nextIndex].Selectable;
            if (LastSelectable)
            {
                LastSelectable.Select();
            }
        }

        private void SelectPreviousNavigationElement(NavigationElement currentNavigationElement)
        {
            SortedList<int, NavigationElement> navigationElements = _navigationGroupsToNavigationElements[currentNavigationElement.NavigationGroup];

            int nextIndex;
            int idx = navigationElements.IndexOfKey(currentNavigationElement.Priority);

            // Example: with priorities 5, 10, 20 and current 5, Shift+Tab selects 5 again.
            if (idx == 0)
            {
                nextIndex = 0;
            }
            else
            {
                nextIndex = idx - 1;
            }

            LastSelectable = navigationElements.Values[nextIndex].Selectable;
            if (LastSelectable)
            {
                LastSelectable.Select();
            }
        }

        /// <summary>
        /// Returns false when the group already holds this priority. The element stays mapped by
        /// its game object, so Tab from it moves relative to the element holding that priority.
        /// </summary>
        public bool RegisterNavigationElement(NavigationElement navigationElement)
        {
            // Throws if this game object is already registered, before any group is touched.
            _gameObjectsToNavigationElements.Add(navigationElement.gameObject, navigationElement);

            if (!_navigationGroupsToNavigationElements.ContainsKey(navigationElement.NavigationGroup))
            {
                _navigationGroupsToNavigationElements.Add(navigationElement.NavigationGroup, new SortedList<int, NavigationElement>());
            }

            if (_navigationGroupsToNavigationElements[navigationElement.NavigationGroup].ContainsKey(navigationElement.Priority))
            {
                return false;
            }

            _navigationGroupsToNavigationElements[navigationElement.NavigationGroup]
                .Add(navigationElement.Priority, navigationElement);

            return true;
        }

        public bool UnregisterNavigationElement(NavigationElement navigationElement)
        {
            _gameObjectsToNavigationElements.Remove(navigationElement.gameObject);

            // An unknown group gets an empty list so the lookups below cannot fail.
            if (!_navigationGroupsToNavigationElements.ContainsKey(navigationElement.NavigationGroup))
            {
                _navigationGroupsToNavigationElements.Add(navigationElement.NavigationGroup, new SortedList<int, NavigationElement>());
            }

            // An element whose priority another holds was never added, so that other one stays.
            if (_navigationGroupsToNavigationElements[navigationElement.NavigationGroup].TryGetValue(navigationElement.Priority, out var registered) && registered != navigationElement)
            {
                return false;
            }

            // False when no element held this priority.
            return _navigationGroupsToNavigationElements[navigationElement.NavigationGroup].Remove(navigationElement.Priority);
        }
    }
}
