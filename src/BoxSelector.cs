/*
 * Implements drag-rectangle selection of scene objects in edit mode while the Move, Rotate or
 * Scale tool is active. LateUpdate drives each frame: a press that did not begin over UI starts
 * the box, DrawBox stretches the on-screen rectangle from the press point to the mouse, and Select
 * tests every scene object's viewport position against that same rectangle to build a candidate
 * list. On release, the visible, editor-selectable, non-player candidates go to the editor
 * controller and Reset clears all drag state. A gizmo edit or a side-panel resize, reported
 * through events, suspends the whole process.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evvavo;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.UI;

public class BoxSelector : MonoBehaviour
{
	/// <summary>
	/// The visible rectangle; DrawBox writes mouse pixel coordinates straight into its
	/// anchoredPosition and sizeDelta.
	/// </summary>
	[SerializeField]
	private RectTransform _selectionBox;
	/// <summary>
	/// Pixel distance after which _distanceForCheck stops being recomputed during a press.
	/// </summary>
	[SerializeField]
	private float _distanceForCheckLimit = 30f;

	/// <summary>
	/// Static so other components can read it; true from the frame the box starts until Reset.
	/// </summary>
	public static bool IsSelecting { get; private set; }

	private EditorController _editorController;
	
	private bool _startSelect;
	private bool _modifyOn;
	private bool _isSidePanelResizing;
	/// <summary>
	/// Once set during a press it stays set until Reset, so a drag that begins over UI never
	/// becomes a box, even after the pointer leaves the UI.
	/// </summary>
	private bool _firstClickWasOnUI;

	/// <summary>
	/// Vector2.zero means no press point has been recorded yet; Reset puts it back to zero.
	/// </summary>
	private Vector2 _initialClickPosition;

	private float _distanceForCheck;

	/// <summary>
	/// Candidates updated by Select each frame while dragging and emptied by Reset.
	/// </summary>
	private List<ObjectController> _selectedControllers = new List<ObjectController>();

	private void OnEnable()
	{
		Reset();
		SidePanelView.SidePanelResizingStart += OnSidePanelResizingStart;
		SidePanelView.SidePanelResizingEnd += OnSidePanelResizingEnd;
	}

	private void OnDisable()
	{
		SidePanelView.SidePanelResizingStart -= OnSidePanelResizingStart;
		SidePanelView.SidePanelResizingEnd -= OnSidePanelResizingEnd;
	}

	private void Start()
	{
		_editorController = FindObjectOfType<EditorController>();
		// While a gizmo handle is being dragged, _modifyOn blocks box selection so the two drags
		// do not run at the same time.
		_editorController.GizmoManager.ModifyStart += OnModifyStart;
		_editorController.GizmoManager.ModifyFinish += OnModifyEnd;
		Reset();
	}

	private void LateUpdate()
	{
		if (ProjectData.GameMode != GameMode.Edit)
			return;

		if (_editorController.CurrentTool != EditorTool.Move && _editorController.CurrentTool != EditorTool.Rotate && _editorController.CurrentTool != EditorTool.Scale)
			return;

		
		if(_modifyOn)
			return;

		if (_isSidePanelResizing)
		{
			return;
		}

		// Select objects by mouse up
		if (Input.GetMouseButtonUp(0))
		{
			// A release with no valid candidates, such as a plain click, leaves the current editor
			// selection untouched.
			List<ObjectController> hierarchySelectedObjects = _selectedControllers
				.Where(x => x.ActiveInHierarchy && x.SelectableInEditor && !x.IsPlayerObject)
				.ToList();

			if (hierarchySelectedObjects.Count > 0)
			{
				_editorController.SelectObjects(hierarchySelectedObjects);
			}
			// Runs on every release that passes the guards; GetMouseButton is already false that
			// frame, so the method returns just below.
			Reset();
		}

		if (!Input.GetMouseButton(0))
			return;

		if (!_startSelect)
		{
			if(!_editorController.IsPointerOverUI && !_firstClickWasOnUI)
			{	
				_selectionBox.anchoredPosition = _initialClickPosition;
				_startSelect = true;
				IsSelecting = true;
			}
			else
			{
				_firstClickWasOnUI = true;
			}

			if (_distanceForCheck < _distanceForCheckLimit)
			{
				// Example: press at (400,300). The box was placed at zero just above because the
				// point is still unset; it becomes (400,300) here, and DrawBox in the same frame
				// moves the box there with zero size.
				if (_initialClickPosition == Vector2.zero)
				{
					_initialClickPosition = new Vector2( Input.mousePosition.x, Input.mousePosition.y );
				}
				_distanceForCheck = Vector2.Distance(_initialClickPosition, Input.mousePosition);
			}
		}

		// An open popup pauses drawing and picking but keeps the started drag.
		if (!_startSelect || DesktopPopupManager.IsPopupShown)
			return;

		DrawBox();
		Select();
	}

	private void Reset()
	{
		_initialClickPosition = Vector2.zero;
		_selectionBox.anchoredPosition = Vector2.zero;
		_selectionBox.sizeDelta = Vector2.zero;
		_startSelect = false;
		IsSelecting = false;
		_selectedControllers.Clear();
		_distanceForCheck = 0;
		_firstClickWasOnUI = false;
	}
    
	/// <summary>
	/// Checks whether object is inside a selected area.
	/// </summary>
	private void Select()
	{
		List<ObjectController> objectsInScene = GameStateData.GetObjectsInScene();

		// With Left Shift held, the editor's current selection is added to the candidates before
		// the box test; Except keeps objects already in the list from being added twice.
		if (Input.GetKey(KeyCode.LeftShift))
		{
			List<ObjectController> selectedObjects = _editorController.SelectedObjects;

			if (selectedObjects != null && selectedObjects.Any())
			{
				_selectedControllers.AddRange(selectedObjects.Except(_selectedControllers).ToList());
			}
		}

		// Each scene object is added while its transform position lies inside the box and removed
		// when it leaves, so shrinking the box drops objects again; only the position counts, not
		// the object's extent.
		foreach (ObjectController controller in objectsInScene)
		{
			if (IsWithinSelectionBounds(controller.gameObject))
			{
				if (!_selectedControllers.Contains(controller))
				{
					_selectedControllers.Add(controller);
				}
			}
			else
			{
				if (_selectedControllers.Contains(controller))
				{
					_selectedControllers.Remove(controller);
				}
			}
		}
	}

	/// <summary>
	/// Scale a rect according to mouse pos
	/// </summary>
	private void DrawBox()
	{
		Vector2 currentMousePosition = new Vector2( Input.mousePosition.x, Input.mousePosition.y );
		// Example: start (400,300), mouse (350,380) gives diff (-50,80); x is negative, so the
		// corner x becomes 350 and the width 50, giving a box at (350,300) with size (50,80).
		Vector2 diff = currentMousePosition - _initialClickPosition;
		Vector2 upLeftCorner = _initialClickPosition;
		
		if (diff.x < 0f)
		{
			upLeftCorner.x = currentMousePosition.x;
			diff.x = -diff.x;
		}

		if (diff.y < 0f)
		{
			upLeftCorner.y = currentMousePosition.y;
			diff.y = -diff.y;
		}

		_selectionBox.anchoredPosition = upLeftCorner;
		_selectionBox.sizeDelta = diff;
	}

	/// <summary>
	/// Checks whether gameObj is inside an area or not.
	/// </summary>
	private bool IsWithinSelectionBounds(GameObject gameObj)
	{
		// Before a drag starts, no object counts as inside.
		if(!_startSelect)
			return false;
			
		Camera cam = CameraManager.DesktopEditorCamera;

		var viewportBounds = GetViewportBounds(cam, _initialClickPosition, Input.mousePosition);
		// A viewport point's z is its distance in front of the camera, so the 0..farClipPlane
		// depth range leaves out objects behind the camera or beyond the far plane.
		return viewportBounds.Contains(cam.WorldToViewportPoint(gameObj.transform.position));
	}

	/// <summary>
	/// Get bounds
	/// </summary>
	private Bounds GetViewportBounds(Camera cam, Vector3 screenPosition1, Vector3 screenPosition2)
	{
		Vector3 v1 = cam.ScreenToViewportPoint(screenPosition1);
		Vector3 v2 = cam.ScreenToViewportPoint(screenPosition2);
		// Per-component Min and Max make the bounds the same whichever direction the mouse was
		// dragged.
		Vector3 min = Vector3.Min(v1, v2);
		Vector3 max = Vector3.Max(v1, v2);
		min.z = 0;
		max.z = cam.farClipPlane;

		Bounds bounds = new Bounds();
		bounds.SetMinMax(min, max);
		return bounds;
	}

	private void OnModifyStart() => _modifyOn = true;
	private void OnModifyEnd() => _modifyOn = false;

	private void OnSidePanelResizingStart()
	{
		_isSidePanelResizing = true;
	}

	private void OnSidePanelResizingEnd()
	{
		_isSidePanelResizing = false;
	}
}
