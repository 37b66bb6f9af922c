/*
 * Builds two dropdowns for the VR play menu. One lists the player's move types from the rig's
 * EvvavoXRPlayerMoveTypeHandler; the other lists the VignetteType values for the locomotion move
 * type. Both are refreshed on enable, and the group is hidden outside VrPlay or when the handler
 * or locomotion move type cannot be found. Choosing a move type writes MoveTypeName and rebuilds
 * the vignette list, which is shown only when the chosen type is not the handler's fallback.
 * Choosing a vignette writes it onto the locomotion move type. Each choice plays its own
 * confirmation animation.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Evvavo.PlatformAdapter;
using Evvavo.XR;

namespace Evvavo.DesktopEditor
{
    public class VRPlayerMoveTypeSettings : MonoBehaviour
    {
        public TMP_Dropdown MoveTypeDropdown;
        public TMP_Dropdown VignetteTypeDropdown;

        public GameObject VignetteTypeDropdownContainer;
        public GameObject MoveTypeDropdownContainer;

        private EvvavoXRPlayerMoveTypeHandler _playerMoveTypeHandler;
        private List<string> _motions;
        private EvvavoXRPlayerMoveTypeLocomotion _playerMoveTypeLocomotion;
        /// <summary>
        /// Kept in enum declaration order, so dropdown index i maps to _vignetteTypes[i].
        /// </summary>
        private VignetteType[] _vignetteTypes;

        public SelectionCircleAnimations VignetteApplyAnimation;
        public SelectionCircleAnimations MoveTypeApplyAnimation;
        
        /// <summary>
        /// Every VignetteType value needs an entry here, because UpdateVignetteTypeField looks up
        /// each one and throws on a missing key.
        /// </summary>
        private readonly Dictionary<VignetteType, string> _vignetteTypeLocales =
            new Dictionary<VignetteType, string>
            {
                {VignetteType.Off, "MAINMENU_VIGNETTE_OFF"},
                {VignetteType.Weak, "MAINMENU_VIGNETTE_WEAK"},
                {VignetteType.Medium, "MAINMENU_VIGNETTE_MEDIUM"},
                {VignetteType.Strong, "MAINMENU_VIGNETTE_STRONG"}
            };

        private void Awake()
        {
            // Listeners are added once. The option lists are later rebuilt with
            // SetValueWithoutNotify, so rebuilding does not call them.
            MoveTypeDropdown.onValueChanged.AddListener(OnMoveTypeChanged);
            VignetteTypeDropdown.onValueChanged.AddListener(OnVignetteTypeChanged);
        }

        private void OnEnable()
        {
            // Outside VR play mode, both containers are hidden and no lookup is done.
            if (ProjectData.PlatformMode != PlatformMode.VrPlay)
            {
                MoveTypeDropdownContainer.SetActive(false);
                VignetteTypeDropdownContainer.SetActive(false);
                return;
            }
            
            // Only the move type container is shown here; UpdateVignetteTypeField decides on the
            // vignette container.
            MoveTypeDropdownContainer.SetActive(true);
            _vignetteTypes = (VignetteType[])System.Enum.GetValues(typeof(VignetteType));

            // Any missing link in the chain gives null, which leaves the handler null and hides
            // the group below.
            GameObject rig = InputAdapter.Instance?.PlayerController?.Nodes?.Rig?.GameObject;
            _playerMoveTypeHandler = rig ? rig.GetComponent<EvvavoXRPlayerMoveTypeHandler>() : null;
            _motions = _playerMoveTypeHandler ? _playerMoveTypeHandler.GetMoveTypes().ToList() : null;
            
            // Takes the first move type that is a locomotion type and casts it to that type.
            _playerMoveTypeLocomotion = _playerMoveTypeHandler
                ? (EvvavoXRPlayerMoveTypeLocomotion)_playerMoveTypeHandler
                    .MoveTypes.FirstOrDefault(a => a is EvvavoXRPlayerMoveTypeLocomotion)
                : null;
            
            if (!_playerMoveTypeHandler || !_playerMoveTypeLocomotion)
            {
                MoveTypeDropdownContainer.SetActive(false);
                VignetteTypeDropdownContainer.SetActive(false);
                return;
            }
            
            UpdateMotionTypeField();
            UpdateVignetteTypeField();
        }

        private void OnVignetteTypeChanged(int typeIndex)
        {
            _playerMoveTypeLocomotion.VignetteType = _vignetteTypes[typeIndex];
            VignetteApplyAnimation.TriggerAnimation();
        }
        
        private void OnMoveTypeChanged(int typeIndex)
        {
            // The dropdown index maps straight into _motions, because the options were added in
            // the same order.
            _playerMoveTypeHandler.MoveTypeName = _motions[typeIndex];
            UpdateVignetteTypeField();
            MoveTypeApplyAnimation.TriggerAnimation();
        }

        private void UpdateMotionTypeField()
        {
            MoveTypeDropdown.ClearOptions();
            
            foreach (string motion in _motions)
            {
                // Only the displayed text is localized; _motions keeps the raw names, which are
                // then matched against MoveTypeName.
                MoveTypeDropdown.options.Add(new TMP_Dropdown.OptionData(motion.Localize()));
            }
            
            MoveTypeDropdown.SetValueWithoutNotify(_motions.IndexOf(_playerMoveTypeHandler.MoveTypeName));
            MoveTypeDropdown.RefreshShownValue();
        }

        private void UpdateVignetteTypeField()
        {
            // Move type names double as localization keys, so comparing against the fallback's
            // LocalizationNameKey tells whether the fallback is selected.
            bool isVignetteAvailable = _playerMoveTypeHandler.FallbackMoveType.LocalizationNameKey != _playerMoveTypeHandler.MoveTypeName;
            VignetteTypeDropdownContainer.gameObject.SetActive(isVignetteAvailable);
            
            if(!isVignetteAvailable) return;
            
            VignetteTypeDropdown.options.Clear();
            // Stays -1 if the current vignette matches none of the enum values.
            int selectedValue = -1;
            
            for (int i = 0; i < _vignetteTypes.Length; i++)
            {
                VignetteType type = _vignetteTypes[i];
                VignetteTypeDropdown.options.Add(new TMP_Dropdown.OptionData(_vignetteTypeLocales[type].Localize()));
                
                if (type == _playerMoveTypeLocomotion.VignetteType)
                {
                    selectedValue = i;
                }
            }

            VignetteTypeDropdown.SetValueWithoutNotify(selectedValue);
            VignetteTypeDropdown.RefreshShownValue();
        }

        private void OnDestroy()
        {
            // A destroyed dropdown tests false here, so listeners are removed only from dropdowns
            // still alive.
            if(MoveTypeDropdown) MoveTypeDropdown.onValueChanged.RemoveListener(OnMoveTypeChanged);
            if(VignetteTypeDropdown) VignetteTypeDropdown.onValueChanged.RemoveListener(OnVignetteTypeChanged);
        }
    }
}
