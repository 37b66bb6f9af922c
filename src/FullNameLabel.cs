/*
 * Delayed hover label that follows the mouse. Show stores the text and arms the label, Update
 * counts the timer down while armed, and once it reaches zero FixedUpdate fills in the text, sizes
 * the background, positions the label beside the cursor and activates it on every fixed step. Hide
 * disarms it, clears the text, restores the full delay and deactivates the objects at the end of
 * the frame; mode changes, disabling and loss of application focus all call Hide.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Evvavo;
using Evvavo.DesktopEditor;
using DesktopEditor.Scripts.EditorUI;

public class FullNameLabel : MonoBehaviour
{
    public Vector2 Offset = new Vector2(0, -16);
    [SerializeField]
    private TMP_Text text;
    [SerializeField]
    private RectTransform background;
    [SerializeField]
    private float timer = 1.0f;
    
    private string textToShow = "";
    private bool showOn;
    /// <summary>
    /// Copy of the configured delay taken in Start, so Hide can restore the countdown.
    /// </summary>
    private float initialTimer;

    void Awake()
    {
        ProjectData.GameModeChanged += OnGameModeChanged;
        ProjectData.PlatformModeChanged += OnPlatformModeChanged;
    }

    void OnDestroy()
    {
        ProjectData.GameModeChanged -= OnGameModeChanged;
        ProjectData.PlatformModeChanged -= OnPlatformModeChanged;
    }

    private void OnPlatformModeChanged(PlatformMode newPlatformMode)
    {
        Hide();
    }

    private void OnGameModeChanged(GameMode newGameMode)
    {
        Hide();
    }

    void Start()
    {
        // OnEnable calls Start again; OnDisable's Hide has already restored timer, so the copy is
        // the full delay.
        initialTimer = timer;
        background.gameObject.SetActive(false);
        text.gameObject.SetActive(false);
    }

    void Update()
    {

        if (!showOn)
        {
            return;
        }

        if (timer > 0)
        {
            // timer is reset from initialTimer on Hide, so each new hover waits the full delay again.
            timer -= Time.deltaTime;
        }
    }

    void FixedUpdate()
    {
        // Runs on the fixed timestep, so the label is placed and refreshed at that rate rather
        // than every rendered frame.
        if (showOn && timer <= 0)
        {
            ShowLabel();
        }
    }

    public void Show(string nameTxt)
    {
        showOn = true;
        textToShow = nameTxt;
    }

    private void OnEnable()
    {
        Start();
    }

    private void OnDisable()
    {
        Hide();

    }

    public void Hide()
    {
        showOn = false;
        text.text = "";
        RefreshBackground();
        timer = initialTimer;
        // StartCoroutine fails on an inactive object, so only the deferred deactivation is skipped
        // while disabled.
        if (isActiveAndEnabled)
        {
            StartCoroutine(OnHide());
        }
    }

    private void ShowLabel()
    {
        text.text = textToShow;

        // Offset defaults to 16 pixels below the mouse; the cursor's pivot is then added so the
        // label lines up with the cursor image.
        Vector3 showPos = new Vector3(Input.mousePosition.x + Offset.x, Input.mousePosition.y + Offset.y, Input.mousePosition.z+1);

        showPos.x += CursorChanger.CurrentCursor.Pivot.x;
        showPos.y += CursorChanger.CurrentCursor.Pivot.y;

        RefreshBackground();
        
        // shifting position of the label to the left so it will be right inside the screen
        if (showPos.x + background.sizeDelta.x*CanvasDPIScaler.ScaleFactor > Screen.width)
        {
            float diff = showPos.x + background.sizeDelta.x*CanvasDPIScaler.ScaleFactor - Screen.width;
            showPos.x = showPos.x - diff;
            showPos.y = showPos.y - 8;
        }
        transform.position = showPos;
        background.gameObject.SetActive(true);
        text.gameObject.SetActive(true);
    }

    IEnumerator OnHide()
    {
        yield return new WaitForEndOfFrame(); //wait 1 frame for full hide
        
        background.gameObject.SetActive(false);
        text.gameObject.SetActive(false);
    }

    private void RefreshBackground()
    {
        // The background takes the text's preferred size, so it must be refreshed after each text
        // change; Hide calls it after clearing, which shrinks it to the empty text's size.
        background.sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight);
    }
    
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            Hide();
        }
    }
}
