/*
 * Sets the toolbar button's sprite to the highlighted one when the API reports the project's
 * objects have updates, and back to the default otherwise. It asks on each enable once project
 * objects finish loading, and again whenever library objects are updated or library items are
 * replaced. Errors are only logged and leave the current sprite.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Evvavo.WWW;

namespace Evvavo.DesktopEditor
{
    [RequireComponent(typeof(Image))]
    public class ToolbarVersionButtonUpdateChecker : MonoBehaviour
    {
        private Image _buttonImage;
        [SerializeField] private Sprite _defaultSprite;
        [SerializeField] private Sprite _highlightedSprite;

        private void Awake()
        {
            _buttonImage = GetComponent<Image>();
            // Subscribed in Awake rather than OnEnable, so these events trigger a query even while
            // the component is disabled.
            ProjectDataListener.Instance.LibraryObjectsUpdated +=
                OnLibraryUpdated;
            ProjectData.LibraryItemsReplaced += OnProjectChanged;
        }

        private void OnProjectChanged()
        {
            DoGQLQuery();
        }

        private void OnLibraryUpdated(System.Collections.Generic.List<ProjectDataListener.UpdatedLibraryObject> obj)
        {
            DoGQLQuery();
        }

        private void OnDestroy()
        {
            ProjectDataListener.Instance.LibraryObjectsUpdated -=
                OnLibraryUpdated;
            ProjectData.LibraryItemsReplaced -= OnProjectChanged;
        }

        private IEnumerator WaitForAllObjectsLoaded()
        {
            // Unity re-checks the condition until ProjectData.ObjectsAreLoaded is true. Each
            // enable starts a new wait and so leads to one more query.
            yield return new WaitUntil(() =>
            {
                return ProjectData.ObjectsAreLoaded;
            });
            DoGQLQuery();
        }

        private void OnEnable()
        {
            StartCoroutine(WaitForAllObjectsLoaded());
        }


        private void DoGQLQuery()
        {
            // The result arrives through callbacks: ChangeIcon gets the has-updates flag, and the
            // error handler only logs.
            API.IsProjectObjectsHasUpdates(
                ProjectData.ProjectId,
                Request.WorkspaceId,
                ChangeIcon,
                err =>
                {
                    Debug.LogError($"Failed to load object versions: {err}");
                });
        }

        private void ChangeIcon(bool hasUpdates)
        {
            _buttonImage.sprite = hasUpdates ? _highlightedSprite : _defaultSprite;
        }
    }
}
