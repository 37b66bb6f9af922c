/*
 * Drives a loading-screen progress bar that mostly advances on a timer, blends in real bundle and
 * download progress from LoaderAdapter, and swaps logos and a status label according to the
 * selected project configuration. Progress lives in the slider value. UpdateProgress moves it each
 * frame at a rate chosen from its current band, while OnLoadingUpdate and OnDownLoadUpdate pause
 * that timer, map loader progress onto fixed targets and only ever push the bar forward. The timer
 * starts once DeferredDurationCalc sees the project structure, and ObjectsLoaded unpauses the bar
 * for its final run. SceneLoaded or an active multiplayer scene hides the screen.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using Evvavo.Data.ServerData;
using Evvavo.UI;
using Object = System.Object;

using UnityEngine.UI;
using Evvavo.Data;

namespace Evvavo
{
    public class LoadingScreen : MonoBehaviour
    {
        [SerializeField] 
        private GameObject loadingScreenPanel;
        
        [SerializeField] 
        private LauncherErrorManager launcherErrorManager;

        [SerializeField] 
        private Slider progressBar;

        [SerializeField] 
        private TMP_Text progressLabel;

        /// <summary>
        /// Scales the timed bands. DeferredDurationCalc overwrites it with averageDurationPerObject
        /// times the object count, so the serialized value only lasts until then.
        /// </summary>
        public float minDuration = 15;

        public float averageDurationPerObject = 0.5f;

        [SerializeField]
        private GameObject configListPanel;

        [SerializeField]
        private Image _evvavoLogo;

        [SerializeField]
        private Image _customLogo;

        [SerializeField]
        private TMP_Text _progressStatusLabel;
        
        /// <summary>
        /// When true, UpdateProgress leaves the bar alone. Loader callbacks set it while they drive
        /// progress, and it is also set once the bar passes 0.95; Finished or a loader reaching
        /// 0.99 clears it.
        /// </summary>
        public bool Paused;

        public float Progress => progressBar.value;
        /// <summary>
        /// Example: a slider value of 0.456 gives 46 and the label "46%".
        /// </summary>
        public int ProgressInt => Mathf.RoundToInt(Progress * 100f);
        public string ProgressText => $"{ProgressInt}%";

        private bool _started;
        private bool _finished;

        public static LoadingScreen Instance;

        private void Awake()
        {
            // Only the first instance reaches the subscriptions below; a duplicate destroys itself
            // before them, which is why OnDestroy checks Instance.
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            PrepareLogo();
            PrepareStatusText();
            ProjectData.ProjectStructureChanged += OnProjectStructureChanged;
            UIChooseProjectConfig.ConfigurationSelected += OnSelectedConfiguration;
        }

        private void OnSelectedConfiguration(int projectConfigurationId)
        {
            PrepareLogo();
            PrepareStatusText();
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                ProjectData.ProjectStructureChanged -= OnProjectStructureChanged;
                UIChooseProjectConfig.ConfigurationSelected -= OnSelectedConfiguration;
            }
        }
        
        private void OnProjectStructureChanged()
        {
            PrepareCustomLogo();
            TryHideStatusText();
        }

        /// <summary>
        /// The label is hidden first. With no matching configuration, it stays hidden for
        /// StorageLoader and is shown for other loaders; otherwise it follows
        /// HideExtendedLoadingStatus.
        /// </summary>
        private void TryHideStatusText()
        {
            PrepareStatusText();

            ProjectConfiguration configuration = ProjectStructureEx.GetProjectConfigurationById(ProjectData.ProjectStructure.ProjectConfigurations, ProjectData.ProjectConfigurationId);

            if (configuration == null && LoaderAdapter.Loader is StorageLoader)
            {
                return;
            }
            
            if (configuration == null)
            {
                ResetStatusText();

                return;
            }

            _progressStatusLabel.gameObject.SetActive(!configuration.HideExtendedLoadingStatus);
        }
        
        /// <summary>
        /// Starts with the custom logo image shown. It falls back to the default logo when no
        /// configuration is found outside StorageLoader, when the configuration has no logo
        /// resource, or when that id is not among the project's resources. Otherwise it requests
        /// the resource and waits for OnResourceLoaded.
        /// </summary>
        private void PrepareCustomLogo()
        {
            PrepareLogo();
            ProjectConfiguration configuration = ProjectStructureEx.GetProjectConfigurationById(ProjectData.ProjectStructure.ProjectConfigurations, ProjectData.ProjectConfigurationId);

            if (configuration == null && LoaderAdapter.Loader is StorageLoader)
            {
                return;
            }
            
            if (configuration == null || configuration.LoadingLogoResourceId == null)
            {
                ResetToDefaultLogo();

                return;
            }

            _logoResourceDto = ProjectData.ProjectStructure.Resources.Find(a => a.Id == configuration.LoadingLogoResourceId);
            if (_logoResourceDto == null)
            {
                Debug.Log($"_logoResourceDto");
                ResetToDefaultLogo();

                return;
            }

            LoaderAdapter.Loader.LoadResource(_logoResourceDto);
            LoaderAdapter.Loader.ResourceLoaded += OnResourceLoaded;
        }

        /// <summary>
        /// Ignores any resource other than the one last requested, compared by reference. The old
        /// sprite is destroyed before a new one is built over the whole texture with a centred
        /// pivot.
        /// </summary>
        private void OnResourceLoaded(ResourceDto resource, Object value)
        {
            if (_logoResourceDto != resource)
            {
                return;
            }
            
            if (_customLogo.sprite) Destroy(_customLogo.sprite);
            Texture2D texture = value as Texture2D;

            if (texture != null)
            {
                _customLogo.sprite = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), Vector2.one / 2f);
                _customLogo.preserveAspect = true;
            }
        }

        private void PrepareStatusText()
        {
            _progressStatusLabel.gameObject.SetActive(false);
        }

        private void ResetStatusText()
        {
            _progressStatusLabel.gameObject.SetActive(true);
        }
        
        private void PrepareLogo()
        {
            _evvavoLogo.gameObject.SetActive(false);
            _customLogo.gameObject.SetActive(true);
        }

        private void ResetToDefaultLogo()
        {
            _evvavoLogo.gameObject.SetActive(true);
            _customLogo.gameObject.SetActive(false);
        }

        private void Start()
        {
            progressBar.value = 0;
            UpdateUI();
            StartCoroutine(DeferredDurationCalc());
            ProjectData.ObjectsLoaded += Finished;
            ProjectData.SceneLoaded += Hide;

            loadingScreenPanel.SetActive(false);

            if (launcherErrorManager == null)
            {
                launcherErrorManager = FindObjectOfType<LauncherErrorManager>();
            }

            if (launcherErrorManager != null)
            {
                launcherErrorManager.showedError.AddListener(OnError);
            }

            // These are assignments, so they replace any callbacks LoaderAdapter held before
            // instead of adding to them.
            LoaderAdapter.OnLoadingUpdate = OnLoadingUpdate;
            LoaderAdapter.OnDownLoadUpdate = OnDownLoadUpdate;

            // Keeps the screen across scene loads until Hide deactivates it.
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Each flag marks that its loader callback has started. The first call of each copies the
        /// current progress into the shared _loadProgress baseline and pauses the timer.
        /// </summary>
        private bool _needBundleLoading;
        private bool _needsObjectLoading;
        private float _loadProgress;
        private const float SceneTemplateBundleLoadPercentage = 0.85f;
        private const float SceneTemplateObjectLoadPercentage = 0.50f;

        private void OnDownLoadUpdate(float downloadProgress)
        {
            if(!_needsObjectLoading)
            {
                _needsObjectLoading = true;
                _loadProgress = Progress;
                 Paused = true;
            }
    
            // Maps download progress from the baseline to 0.5: a baseline of 0.2 and
            // downloadProgress 0.5 give 0.2 + 0.5 * 0.3 = 0.35. With a baseline above 0.5, the
            // result falls below it and Mathf.Max keeps the bar where it is.
            progressBar.value = Mathf.Max(progressBar.value, GetCurrentObjectProgress(downloadProgress));
            // Near completion, the timed advance resumes from wherever the bar is.
            if (downloadProgress >= 0.99f)
            {
                Paused = false;
            }
        }


        private void OnLoadingUpdate(float loadingProgress)
        {
            if(!_needBundleLoading)
            {
                _needBundleLoading = true;
                _loadProgress = Progress;
                Paused = true;
            }
             
            progressBar.value = Mathf.Max(progressBar.value, GetCurrentBundleProgress(loadingProgress));
            if (loadingProgress >= 0.99f)
            {
               Paused = false;
            }
        }
      
        private float  GetCurrentBundleProgress(float loadingProgress)
        {
            // Example: from 0.3, loadingProgress = 0.5 gives 0.3 + 0.5 * 0.55 = 0.575. The result is
            // capped at 0.99.
            var distance = Math.Abs(SceneTemplateBundleLoadPercentage - _loadProgress);
            // Because distance is absolute, a baseline above 0.85 still moves forward: from 0.9,
            // loadingProgress 1 gives 0.95.
            var result = _loadProgress + loadingProgress * distance;
            return result >= 0.99f ? 0.99f : result;
        }
        
        private float GetCurrentObjectProgress(float downloadProgress)
        {
            var distance = SceneTemplateObjectLoadPercentage - _loadProgress;
            var result = _loadProgress + downloadProgress * distance;
            return result;
        }

        void Update()
        {
            // A multiplayer scene hides the screen at once, whatever the progress.
            if (ProjectData.IsMultiplayerSceneActive)
            {
                Hide();
                
                return;
            }

            // The panel is visible only while the configuration list is hidden, and progress is
            // frozen while that list is open.
            loadingScreenPanel.SetActive(!configListPanel.activeInHierarchy);

            if (configListPanel.activeInHierarchy)
            {
                return;
            }
            UpdateProgress();

            UpdateUI();
        }

        /// <summary>
        /// Each band's duration is the number of seconds it would take to fill the whole bar at
        /// that rate, and it is drawn afresh every frame. Example: 40 objects at 0.5 give
        /// minDuration 20, so below 0.25 the duration is 40 to 80 seconds and the bar gains about
        /// 0.0125 to 0.025 per second.
        /// </summary>
        private void UpdateProgress()
        {
            if (!_started)
            {
                return;
            }

            // Used only after Finished: with minDuration 20, the rest of the bar fills at 1/10 per
            // second.
            float duration = averageDurationPerObject * minDuration;
            if (!_finished)
            {
                if (Progress <= 0.25f)
                {
                    duration = UnityEngine.Random.Range(2 * minDuration, 4 * minDuration);
                }
                else if (Progress <= 0.5f)
                {
                    duration = UnityEngine.Random.Range(minDuration, 2 * minDuration);
                }
                else if (Progress <= 0.75f)
                {
                    duration = UnityEngine.Random.Range(2 * minDuration, 4 * minDuration);
                }
                else if (Progress <= 0.875f)
                {
                    duration = UnityEngine.Random.Range(4 * minDuration, 8 * minDuration);
                }
                else if (Progress <= 0.95f)
                {
                    duration = 8 * minDuration;
                }
                else
                {
                    // Above 0.95, the timer stops until Finished or a loader callback clears
                    // Paused.
                    Paused = true;
                }
            }

            if (!Paused)
            {
                // A zero duration, as when a project with no objects makes minDuration 0, fills
                // the bar at once.
                if (duration > 0)
                {
                    // Unscaled time keeps the bar moving when Time.timeScale changes.
                    var progressPerFrame = Time.unscaledDeltaTime / duration;
                    progressBar.value = Mathf.Clamp01(Progress + progressPerFrame);
                }
                else
                {
                    progressBar.value = 1;
                }
            }
        }

        public void UpdateUI()
        {
            progressLabel.text = ProgressText;
        }

        /// <summary>
        /// true shows the object with the bar and percentage hidden; false deactivates the whole
        /// object.
        /// </summary>
        public void ShowSimplifiedView(bool show)
        {
            gameObject.SetActive(show);
            progressBar.gameObject.SetActive(!show);
            progressLabel.gameObject.SetActive(!show);
        }

        /// <summary>
        /// Polls at each frame end until ProjectStructure exists, then starts the timer.
        /// </summary>
        IEnumerator DeferredDurationCalc()
        {
            while (ProjectData.ProjectStructure == null)
            {
                yield return new WaitForEndOfFrame();
            }

            _started = true;
            minDuration = averageDurationPerObject * ProjectData.ProjectStructure.Objects.Count;

            yield return true;
        }

        /// <summary>
        /// Unsubscribes itself, so only the first ObjectsLoaded counts. Clearing Paused lets the
        /// bar run to full at the post-finish rate.
        /// </summary>
        private void Finished()
        {
            _finished = true;
            Paused = false;
            ProjectData.ObjectsLoaded -= Finished;
        }

        /// <summary>
        /// Deactivating the GameObject stops Update, so the bar no longer advances.
        /// </summary>
        private void Hide()
        {
            ProjectData.SceneLoaded -= Hide;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Invoked through LauncherErrorManager.showedError.
        /// </summary>
        private void OnError()
        {
            loadingScreenPanel.SetActive(false);
        }

        private ResourceDto _logoResourceDto;
    }
}
