/*
 * Hover and press handling for a library object preview button. Entering shows the grab cursor and
 * asks the shared FullNameLabel to show the preview's text; leaving or disabling hides the label
 * and removes the grab cursor. Pressing sets CursorChanger.Instance.OnSpawn, shared by every
 * handler, and while it is set these calls leave the cursor alone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Evvavo.DesktopEditor;

public class ButtonPreviewObjectHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	bool _pointerDown;
	
	private LibraryObjectPreview _libraryComponent;
	private EditorUIManager _editorUiManager;
	
	private void Start()
	{
		_libraryComponent = GetComponent<LibraryObjectPreview>();
		// Takes the first active EditorUIManager found; without one, the label calls are skipped.
		_editorUiManager = FindObjectOfType<EditorUIManager>();
	}

	private void OnDisable()
	{
		HideTooltip();
	}
        
	public void OnPointerEnter(PointerEventData eventData)
	{
		// While a preview is held down, hover changes must not replace the cursor used for that
		// press.
		if (!CursorChanger.Instance.OnSpawn)
		{
			CursorChanger.AddCursorOverriding(CursorChanger.Instance.Grab);			
		}

		if (_libraryComponent && _editorUiManager && _editorUiManager.FullNameLabel)
		{
			_editorUiManager.FullNameLabel.Show(_libraryComponent.Text.text);
		}
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		HideTooltip();
	}

	private void HideTooltip()
	{		
		if (_libraryComponent && _editorUiManager && _editorUiManager.FullNameLabel)
		{
			_editorUiManager.FullNameLabel.Hide();
		}

		if (!CursorChanger.Instance.OnSpawn)
		{
			CursorChanger.RemoveCursorOverriding(CursorChanger.Instance.Grab);			
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		CursorChanger.Instance.OnSpawn = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Releasing clears the flag for every handler, not only this one.
		CursorChanger.Instance.OnSpawn = false;
	}
}
