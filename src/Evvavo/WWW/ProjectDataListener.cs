/*
 * Polls the server for change events twice a second and turns each one into a C# event: library
 * events on this component, project events through ProjectData. Update starts one request at a
 * time from the highest event id seen; its answer advances that id and dispatches each event
 * through Raise by its type. Start begins the licence check once. Instance is the live listener,
 * set in Awake and cleared when that one is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvavo.WWW;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Evvavo
{
    /// <summary>
    /// Listens to the platform's server: polls its change events and raises them for the editor (library
    /// changes here, project and scene changes on ProjectData); checks the licence when it starts.
    /// </summary>
    public class ProjectDataListener : MonoBehaviour
    {
        public class UpdatedLibraryObject
        {
            public int Id;
            public string Name;
        }

        /// <summary>
        /// Seconds of unscaled time between an answer or error and the next request.
        /// </summary>
        private const float PollInterval = 0.5f;

        public static ProjectDataListener Instance { get; private set; }

        public event Action LibraryItemCreated;
        public event Action<List<UpdatedLibraryObject>> LibraryObjectsUpdated;
        public event Action<int[]> LibraryObjectsRemoved, LibraryPackagesRemoved, LibraryResourcesRemoved;

        /// <summary>The last event seen; -1 until the first answer, whose events the loaded project already shows.</summary>
        private int _lastEvent = -1;
        private float _nextPoll;
        private bool _polling;

        private void Awake() => Instance = this;

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Start() => API.CheckLicence(LicenseInfo.OnLicenceChecked);

        private void Update()
        {
            // A request in flight blocks a new one, so answers never overlap. The interval counts
            // from the last answer, not from the last request.
            if (_polling || Time.unscaledTime < _nextPoll)
            {
                return;
            }
            _polling = true;
            // The first request asks from id 0 while _lastEvent is still -1.
            API.GetEvents(Math.Max(_lastEvent, 0), events =>
            {
                _polling = false;
                _nextPoll = Time.unscaledTime + PollInterval;
                // Only answers after the first one raise events. For example, if the first answer
                // holds ids 3 and 5, _lastEvent becomes 5 and nothing is raised; the next request
                // asks from 5.
                bool raise = _lastEvent >= 0;
                foreach (JToken e in events)
                {
                    _lastEvent = Math.Max(_lastEvent, (int)e["Id"]);
                    // The check uses Unity's destroyed-object test. A callback that arrives after
                    // the component is destroyed still advances the id but raises nothing.
                    if (raise && this)
                    {
                        Raise((string)e["Type"], e);
                    }
                }
                // An empty first answer still moves _lastEvent from -1 to 0, so later answers
                // raise their events.
                _lastEvent = Math.Max(_lastEvent, 0);
            }, error =>
            {
                // An error keeps _lastEvent as it is and retries after the interval.
                _polling = false;
                _nextPoll = Time.unscaledTime + PollInterval;
            });
        }

        private void Raise(string type, JToken e)
        {
            // Read for every event, and null when the event has no Ids. Types not listed below are
            // ignored.
            int[] ids = e["Ids"]?.ToObject<int[]>();
            switch (type)
            {
                case "LibraryItemCreated": LibraryItemCreated?.Invoke(); break;
                case "LibraryObjectsUpdated":
                    // Each object's name is converted from its I18n value to the text of the
                    // current locale.
                    LibraryObjectsUpdated?.Invoke(e["Objects"].Select(o => new UpdatedLibraryObject
                        { Id = (int)o["Id"], Name = o["Name"].ToObject<I18n>().GetCurrentLocale() }).ToList());
                    break;
                case "LibraryObjectsRemoved": LibraryObjectsRemoved?.Invoke(ids); break;
                case "LibraryPackagesRemoved": LibraryPackagesRemoved?.Invoke(ids); break;
                case "LibraryResourcesRemoved": LibraryResourcesRemoved?.Invoke(ids); break;
                case "ProjectRemoved": ProjectData.OnProjectRemoved(); break;
                case "CurrentSceneRemoved": ProjectData.OnCurrentSceneRemoved(); break;
                case "CurrentSceneTemplateChanged": ProjectData.OnCurrentSceneTemplateChanged(); break;
                case "CurrentSceneObjectsChanged": ProjectData.OnCurrentSceneObjectsChanged(); break;
                case "MobileReadyChanged": ProjectData.OnMobileReadyChanged((bool)e["MobileReady"]); break;
                case "SceneIsBackedUp": ProjectData.OnSceneIsBackedUp(); break;
                case "ProjectReloaded": ProjectData.OnProjectReloaded(); break;
                case "SceneRenamed": ProjectData.OnSceneRenamed((int)e["SceneId"], (string)e["Name"]); break;
                case "LibraryItemsReplaced": ProjectData.OnLibraryItemsReplaced(); break;
            }
        }

        public void StartFadeOut() => UIFadeInOutController.Instance.InstantFadeOut();

        /// <summary>Applies the project's changed configuration: the project is loaded again.</summary>
        public void ApplyConfig() => Helper.RestartProject();
    }
}
