/*
 * Every frame writes "<localized title>: <count>" into a label. The list type picks the title key
 * and the count source: objects in the scene from game state, the library count from project data,
 * or the number of children under _content for resources.
 */
using System;
using UnityEngine;
using Evvavo;

public class ObjectListStatus : MonoBehaviour
{
    [SerializeField]
    private RectTransform _content;

    [SerializeField]
    private TMPro.TMP_Text _label;

    [SerializeField]
    private ListType _listType;
    
    private enum ListType
    {
        SceneObjects,
        LibraryObjects,
        Resources,
    }

    private void Update()
    {
        // Skips the update when either reference is unassigned, even for list types that never
        // read _content.
        if (!_content || !_label)
        {
            return;
        }

        string labelLocalizationKey;
        int objectsCount;

        switch (_listType)
        {
            case ListType.SceneObjects:
                labelLocalizationKey = "SCENE_OBJECTS";
                objectsCount = GameStateData.GetObjectsInScene().Count;
                break;
            case ListType.LibraryObjects:
                labelLocalizationKey = "LIBRARY_OBJECTS";
                objectsCount = ProjectData.ObjectsCount;
                break;
            case ListType.Resources:
                labelLocalizationKey = "RESOURCES_OBJECTS";
                objectsCount = _content.childCount;
                break;
            default:
                // Reached only for values outside the declared list types.
                throw new ArgumentOutOfRangeException();
        }

        _label.text = string.Format("{0}: {1}", labelLocalizationKey.Localize(), objectsCount);
    }
}
