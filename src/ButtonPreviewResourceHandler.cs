/*
 * Hover and press handling for a library resource preview button, built like the object preview
 * handler. Entering shows the grab cursor and the preview text in the shared FullNameLabel;
 * pressing and releasing set and clear CursorChanger.Instance.OnSpawn. On hiding, it clears every
 * cursor override at once instead of removing only the grab cursor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Evvavo.DesktopEditor;

public class ButtonPreviewResourceHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	bool _pointerDown;
	
	private LibraryResourcePreview _libraryComponent;
	private EditorUIManager _editorUiManager;
	
	private void Start()
	{
		_libraryComponent = GetComponent<LibraryResourcePreview>();
		_editorUiManager = FindObjectOfType<EditorUIManager>();
	}

	private void OnDisable()
	{
		// Hiding on disable keeps the label from staying up when the button vanishes under the
		// mouse.
		HideTooltip();
	}
        
	public void OnPointerEnter(PointerEventData eventData)
	{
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

	public void OnPointerDown(PointerEventData eventData)
	{
		CursorChanger.Instance.OnSpawn = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		CursorChanger.Instance.OnSpawn = false;
	}
	
	private void HideTooltip()
	{		
		if (_libraryComponent && _editorUiManager && _editorUiManager.FullNameLabel)
		{
			_editorUiManager.FullNameLabel.Hide();
		}
		
		// ClearAndUpdateCursor drops all overrides, including ones added by other handlers, unless
		// a preview press is in progress.
		if (!CursorChanger.Instance.OnSpawn)
		{
			CursorChanger.ClearAndUpdateCursor();
		}
	}
}
