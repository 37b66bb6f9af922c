/*
 * Keeps one persistent manager object: a later duplicate destroys its own GameObject. The
 * Highlight Plus adapter is installed only if HighlightAdapter.Instance is still null, so an
 * adapter set earlier is kept.
 */
using UnityEngine;

namespace Evvavo
{
    /// <summary>
    /// Monobehavour, що ініціалізує HighlightAdapter
    /// </summary>
    public class HighlightPlusManager : MonoBehaviour
    {
        private static HighlightPlusManager Instance { get; set; }

        private void Awake()
        {
            if (Instance && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            
            if(HighlightAdapter.Instance == null)
            {
                HighlightAdapter.Init(new HighlightPlusAdapter());
            }
            
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
