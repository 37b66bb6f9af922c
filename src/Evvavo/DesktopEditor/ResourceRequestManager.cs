/*
 * Loads typed resource lists from the API in pages of up to 50, with one cursor per registered
 * request. UpdateLibrary sends one round for every unfinished request. It does so only when a load
 * is wanted, the accumulated time has reached half a second, no API request is working, and at
 * least one request exists. Each page is appended to Resources and handed to its request's
 * callback, and a page shorter than the limit finishes that request. ReloadLibrary counts reloads
 * so replies to older rounds are dropped, empties the list and resets every cursor.
 */
using System;
using System.Collections.Generic;
using Evvavo.Data.ServerData;
using Evvavo.WWW;
using TMPro;
using UnityEngine;

namespace Evvavo.DesktopEditor
{
    public class ResourceRequestManager
    {
        /// <summary>
        /// Example: results of 50 and then 12 mean two pages and no third request.
        /// </summary>
        private const int ResourceRequestLimit = 50;
        private const float DebounceTime = 0.5f;

        public List<ResourceDto> Resources { get; } = new List<ResourceDto>();
        /// <summary>
        /// True from the start, so the first round goes out once requests exist.
        /// </summary>
        private bool _wantLoadObjects = true;
        private float _debounceElapsed;
        /// <summary>
        /// Counts the reloads, so that a page asked for before the latest reload is dropped.
        /// </summary>
        private int _reloads;

        private readonly List<ResourceRequest> _resourceRequestList = new List<ResourceRequest>();

        public bool HasResourceRequests()
        {
            return _resourceRequestList.Count > 0;
        }

        public void ClearResourceRequests()
        {
            _resourceRequestList.Clear();
        }

        public void AddResourceRequest(ResourceRequest resourceRequest)
        {
            _resourceRequestList.Add(resourceRequest);
        }

        public void UpdateLibrary(string filter)
        {
            _debounceElapsed += Time.deltaTime;

            // Requests are checked last, so a wanted load waits for a registered type instead of
            // being lost.
            if (!_wantLoadObjects
                || _debounceElapsed < DebounceTime
                || RequestManager.Instance.WorkingWithRequests
                || _resourceRequestList.Count == 0) return;
            
            LoadLibrary(filter, _resourceRequestList);

            // Cleared before replies arrive, so each wanted load sends exactly one round.
            _wantLoadObjects = false;
        }

        public void SetWantToLoad()
        {
            _wantLoadObjects = true;
        }

        public void ReloadLibrary(Action onClear = null)
        {
            // Incrementing first makes the callbacks of every request in flight compare unequal
            // and do nothing.
            _reloads++;
            Resources.Clear();
            // Runs after Resources is emptied, so the caller can drop its views in the same step.
            onClear?.Invoke();

            foreach (ResourceRequest resourceRequest in _resourceRequestList)
            {
                resourceRequest.LastResourcesLoaded = false;
                // A null cursor asks for the first page again.
                resourceRequest.EndCursor = null;
            }

            _wantLoadObjects = true;
        }

        private void LoadResources(string filter, ResourceRequest resourceRequest)
        {
            // Captured so both callbacks can tell whether a reload happened while the request was
            // out.
            int reloads = _reloads;
            API.GetResources(filter,
                ResourceRequestLimit,
                resourceRequest.EndCursor,
                resourceRequest.ResourceType,
                (resourcesData) =>
                {
                    if (reloads == _reloads)
                    {
                        OnResourcesLoad(resourceRequest, resourcesData);
                    }
                },
                (endCursor) =>
                {
                    if (reloads == _reloads)
                    {
                        // The cursor arrives through its own callback, so the next round continues
                        // after this page.
                        resourceRequest.EndCursor = endCursor;
                    }
                });
        }

        private void OnResourcesLoad(ResourceRequest resourceRequest, List<ResourceDto> resourcesData)
        {
            // Example: 50 results keep the request open; 49 or 0 finish it until the next reload.
            resourceRequest.LastResourcesLoaded = resourcesData.Count < ResourceRequestLimit;
            Resources.AddRange(resourcesData);

            // Called after the list grows, so the callback already finds these resources in
            // Resources.
            resourceRequest.OnResourcesLoaded?.Invoke(resourcesData);
        }

        private void LoadLibrary(string filter, IEnumerable<ResourceRequest> resourceRequests)
        {
            foreach (ResourceRequest resourceRequest in resourceRequests)
            {
                // Finished requests are skipped, so if every request is finished a wanted load
                // sends nothing.
                if (!resourceRequest.LastResourcesLoaded)
                {
                    LoadResources(filter, resourceRequest);
                }
            }
        }

        /// <summary>
        /// Paging state per type that the manager updates; the owner supplies the type and the
        /// callback.
        /// </summary>
        public class ResourceRequest
        {
            public ResourceRequestType ResourceType;
            public string EndCursor;

            public Action<List<ResourceDto>> OnResourcesLoaded;
            public bool LastResourcesLoaded;
        }
    }
}
