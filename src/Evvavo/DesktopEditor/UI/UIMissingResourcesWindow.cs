/*
 * Lists objects that DeletedResourceHandler reports as using missing resources, one striped row
 * per property and resource pair. The handler supplies a map from each object to its pairs of
 * property key and resource id, and every event rebuilds the whole list. The window opens when a
 * used resource is removed, or when a changed map is not empty. Each row shows the resource
 * preview or the default icon and the localized resource and property names, and a click selects
 * and focuses its object.
 */
using System.Collections.Generic;
using UnityEngine;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using Evvavo.DesktopEditor.Handlers;
using Evvavo.UI;

namespace Evvavo.DesktopEditor.UI
{
    public class UIMissingResourcesWindow : UIMissingWindow
    {
        [Header("UI References")]
        [SerializeField]
        private DeletedResourceListItem _listItemPrefab;

        [Header("Dependencies")]
        [SerializeField]
        private DeletedResourceHandler _deletedResourceHandler;

        [SerializeField]
        private EditorResourceLibraryManager _editorLibraryManager;

        protected override int MissingObjectCount => GameStateData.CountOfObjectsUsesMissingResources;

        private void Awake()
        {
            _deletedResourceHandler.UsingResourceRemovedFromRms += OnUsingResourceRemoved;
            _deletedResourceHandler.MissingResourcesChanged += OnMissingResourcesChanged;

            DoAwake();
        }

        private void OnDestroy()
        {
            _deletedResourceHandler.UsingResourceRemovedFromRms -= OnUsingResourceRemoved;
            _deletedResourceHandler.MissingResourcesChanged -= OnMissingResourcesChanged;

            DoDestroy();
        }

        private void OnMissingResourcesChanged(Dictionary<ObjectController, List<KeyValuePair<string, int>>> missingResourcesMap)
        {
            UpdateData(missingResourcesMap);

            // An empty map only refreshes the list and the descriptions; a removed used resource,
            // handled below, opens the window even when nothing remains.
            if (missingResourcesMap.Count > 0)
            {
                ShowWindow();
            }
        }

        private void OnUsingResourceRemoved(Dictionary<ObjectController, List<KeyValuePair<string, int>>> missingResourcesMap)
        {
            UpdateData(missingResourcesMap);
            ShowWindow();
        }

        private void UpdateData(Dictionary<ObjectController, List<KeyValuePair<string, int>>> missingResourcesMap)
        {
            Clear();
            AddItems(missingResourcesMap);
            UpdateDescriptions();
        }

        private void AddItems(Dictionary<ObjectController, List<KeyValuePair<string, int>>> missingResourcesMap)
        {
            if (missingResourcesMap.Count == 0)
            {
                return;
            }

            var index = 0;

            // The index advances per object, not per row, so all rows of one object share a
            // colour: object A with two properties gets two primary rows, and object B's rows are
            // accent.
            foreach (var kvPair in missingResourcesMap)
            {
                AddItemsForObject(kvPair, index);
                index++;
            }
        }

        private void AddItemsForObject(
            KeyValuePair<ObjectController, List<KeyValuePair<string, int>>> controllerPropertyPair, int index)
        {
            ObjectController objectController = controllerPropertyPair.Key;

            // A destroyed controller yields no rows, but the caller still advances the index for
            // it.
            if (!objectController)
            {
                return;
            }

            foreach (KeyValuePair<string, int> propertyResourcePair in controllerPropertyPair.Value)
            {
                // A pair whose resource id resolves to no DTO produces no row.
                ResourceDto resourceDto = GameStateData.GetResourceDtoById(propertyResourcePair.Value);

                if (resourceDto != null)
                {
                    var icon = _editorLibraryManager.TryGetTexturePreview(resourceDto, out Texture2D cachedResourceIcon)
                        ? cachedResourceIcon
                        : _defaultObjectIcon;

                    // The property key is looked up in the object's inspector properties for a
                    // localized label; an unknown key leaves the label empty.
                    var localizedPropertyName = objectController.InspectorProperties
                        .TryGetValue(propertyResourcePair.Key, out InspectorProperty inspectorProperty)
                            ? inspectorProperty.LocalizedName.GetCurrentLocale()
                            : string.Empty;

                    DeletedResourceListItem listItem = Instantiate(_listItemPrefab, _scrollRect.content);

                    listItem.SetItem(
                        icon,
                        GameStateData.GetResourceDtoById(propertyResourcePair.Value)?.GetLocalizedName(),
                        localizedPropertyName,
                        index % 2 == 0 ? _listItemPrimaryColor : _listItemAccentColor,
                        () =>
                        {
                            EditorController.SelectObjects(new List<ObjectController> { objectController }, false, false);
                            EditorCameraController.Instance.FocusOnObjects();
                        });
                }
            }
        }
    }
}
