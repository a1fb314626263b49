/*
 * Slides a two-page tutorial panel in and out along x and fades a dark backdrop behind it, driven
 * by a state machine that Update advances every frame. OnActive, SetMoveRight and SetMoveLeft only
 * reset the timers and record a start x and an offset before setting the state. Update then calls
 * MovePanel and FillDarkPanel each frame until they report completion. Both helpers ease with
 * Quart.EaseInOut over the elapsed time and return false while still running. Finishing a close
 * hides both pages and the backdrop, tells EffectManager to start its effect, and clears
 * EX_Function's tutorial flag before deactivating this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
 
    //main panel ref
    public RectTransform _main_panel;
    public GameObject _panel_1;
    public GameObject _panel_2;

    //scaling value
    private float _panel_scaling_current_duration = 0; //current duration
    private float _panel_start_scale_value = 0; //min scale value
    private float _panel_target_scale_value = 0; //max scale value
    private float _panel_scale_offset = 0; //offset value

    //moving value
    public float _panel_scaling_duration = 0.5f; //scaling duration
    public float _panel_moving_duration = 0.6f; //moving duration

    private float _panel_moving_current_duration = 0; //current duration
    private float _panel_start_position_x = 0; //start position x
    private float _panel_target_position_x = 0; //target position x
    /// <summary>
    /// MovePanel subtracts the eased offset from the start x, so a positive offset moves the panel
    /// left.
    /// </summary>
    private float _panel_moving_offset_x = 0; //moving offset on x-axis

    //fill dark effect
    public Image _fill_dark_image;  //fill-black image's reference
    public float _fill_dark_duration = 1f;//fill duration

    private float _fill_dark_current_duration = 0; //current duration
    private float _fill_dark_start_opacity = 0; //start opacity
    private float _fill_dark_target_opacity = 0; //target opacity
    private float _fill_dark_offset = 0; //offset opacity

    private TutorialState _current_state = TutorialState.DEACTIVE;

    // Start is called before the first frame update
    void Start()
    {
        _current_state = TutorialState.DEACTIVE;
        _panel_1.SetActive(false);
        _panel_2.SetActive(false);
        _fill_dark_image.gameObject.SetActive(false);
    }

    #region activeTutorial
    public void OnActive(bool isActive)
    {

        if (isActive)
        {
            _panel_1.SetActive(true);
            _panel_2.SetActive(true);
            //set up position tutorial
            _main_panel.anchoredPosition = new Vector2(1334, _main_panel.anchoredPosition.y);

            _panel_moving_current_duration = 0; //current duration
            _panel_start_position_x = _main_panel.anchoredPosition.x; //start position x
            _panel_target_position_x = 0; //target position x
            // Offset = 1334 - 0 = 1334, so MovePanel takes x from 1334 down to 0.
            _panel_moving_offset_x = _panel_start_position_x - _panel_target_position_x; //moving offset on x-axis

            _fill_dark_image.gameObject.SetActive(true);
            _fill_dark_image.color= new Color(_fill_dark_image.color.r, _fill_dark_image.color.g, _fill_dark_image.color.b, 0);
            _fill_dark_current_duration = 0; //current duration
            _fill_dark_start_opacity = 0; //start opacity
            // The target is on a 0 to 255 scale; FillDarkPanel divides by 255, so the backdrop
            // ends at about 0.82 alpha.
            _fill_dark_target_opacity = 210; //target opacity
            _fill_dark_offset = _fill_dark_target_opacity - _fill_dark_start_opacity; //offset opacity

            _current_state = TutorialState.PRE_ACTIVE;
        }
        else
        {
            // Which exit offset is used depends on whether the panel sits more than 5 units left
            // of 0.
            if(_main_panel.anchoredPosition.x< -5)
            {
                _panel_moving_current_duration = 0; //current duration
                _panel_start_position_x = _main_panel.anchoredPosition.x; //start position x
                // The fill timer is not reset on close, so after a finished fade-in FillDarkPanel
                // reports done at once and the backdrop keeps its alpha until it is hidden.
                _panel_target_position_x = 2668; //target position x
                _panel_moving_offset_x = _panel_target_position_x - _panel_start_position_x; //moving offset on x-axis
            }
            else
            {
                _panel_moving_current_duration = 0; //current duration
                _panel_start_position_x = _main_panel.anchoredPosition.x; //start position x
                _panel_target_position_x = -1334; //target position x
                _panel_moving_offset_x = _panel_target_position_x - _panel_start_position_x; //moving offset on x-axis
            }
            
            _current_state = TutorialState.PRE_DEACTIVE;
        }
    }

    public void SetMoveRight()
    {
        _panel_2.SetActive(true);
        _main_panel.anchoredPosition = new Vector3(0, 0, 0);
        _panel_moving_current_duration = 0; //current duration
        _panel_start_position_x = 0; //start position x
        _panel_target_position_x = 1334; //target position x
        // Offset = 1334, so the panel slides from x = 0 to x = -1334, because MovePanel subtracts
        // it.
        _panel_moving_offset_x = _panel_target_position_x - _panel_start_position_x; //moving offset on x-axis

        _current_state = TutorialState.ON_MOVING_RIGHT;
    }

    public void SetMoveLeft()
    {
        _panel_1.SetActive(true);
        _panel_moving_current_duration = 0; //current duration
        _panel_start_position_x = _main_panel.anchoredPosition.x; //start position x
        // Moves by the current x, so from -1334 or from mid-slide the panel comes back to x = 0.
        _panel_target_position_x = 0; //target position x
        _panel_moving_offset_x = _panel_start_position_x - _panel_target_position_x; //moving offset on x-axis

        _current_state = TutorialState.ON_MOVING_LEFT;
    }
   
    // Update is called once per frame
    void Update()
    {
        if (_current_state == TutorialState.ON_MOVING_LEFT || _current_state == TutorialState.ON_MOVING_RIGHT)
        {
            if (MovePanel())
            {
                _current_state = TutorialState.ACTIVE;
            }
        }
        else if (_current_state == TutorialState.PRE_ACTIVE || _current_state == TutorialState.PRE_DEACTIVE)
        {
            if (_current_state == TutorialState.PRE_ACTIVE)
            {
                // The && skips MovePanel until FillDarkPanel returns true, so the panel only
                // starts sliding after the backdrop has fully darkened.
                if (FillDarkPanel() && MovePanel())
                {
                    _current_state = TutorialState.ACTIVE;
                }
            }
            else
            {
                // Both helpers are called every frame here, so the slide and the fade advance
                // together.
                bool en = true;
                if (!MovePanel())
                {
                    en = false;
                }
                if (!FillDarkPanel())
                {
                    en = false;
                }
                if (en)
                {
                    _current_state = TutorialState.DEACTIVE;
                    _panel_1.SetActive(false);
                    _panel_2.SetActive(false);
                    _fill_dark_image.gameObject.SetActive(false);
                    EffectManager.effectManage.SetEffectType((int)EffectManager.enumEffectType.EFFECT_TYPE_START);
                    EX_Function.instance._need_show_tutorial = false;
                    gameObject.SetActive(false);
                }
            }
        }
    }
    
    /// <summary>
    /// Advances the backdrop fade by one frame. It returns false while running and true once the
    /// timer has passed _fill_dark_duration.
    /// </summary>
    public bool FillDarkPanel()
    {
        float curr_change = 0;
        if (_fill_dark_current_duration <= _fill_dark_duration)
        {
            _fill_dark_current_duration += Time.deltaTime;
            // Time is clamped to the duration, so the last running frame writes the full target,
            // and completion is reported on the following frame.
            curr_change = (float)Quart.EaseInOut((_fill_dark_current_duration > _fill_dark_duration ? _fill_dark_duration : _fill_dark_current_duration), 0, _fill_dark_offset, _fill_dark_duration);
            _fill_dark_image.color = new Color(_fill_dark_image.color.r, _fill_dark_image.color.g, _fill_dark_image.color.b, curr_change / 255);
            return false;
        }
        return true;
    }
    public bool ScalingPanel()
    {
        float curr_change = 0;
        if (_panel_scaling_current_duration <= _panel_scaling_duration)
        {
            _panel_scaling_current_duration += Time.deltaTime;
            curr_change = (float)Quart.EaseInOut((_panel_scaling_current_duration > _panel_scaling_duration ? _panel_scaling_duration : _panel_scaling_current_duration), 0, _panel_scale_offset, _panel_scaling_duration);
            _main_panel.localScale = new Vector3(_panel_start_scale_value + curr_change, _panel_start_scale_value + curr_change, _panel_start_scale_value + curr_change);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Works like FillDarkPanel but writes x = start - eased offset, leaving y unchanged.
    /// </summary>
    public bool MovePanel()
    {
        float curr_position = 0;
        if (_panel_moving_current_duration <= _panel_moving_duration)
        {
            _panel_moving_current_duration += Time.deltaTime;
            curr_position = (float)Quart.EaseInOut((_panel_moving_current_duration > _panel_moving_duration ? _panel_moving_duration : _panel_moving_current_duration), 0, _panel_moving_offset_x, _panel_moving_duration);
            _main_panel.anchoredPosition = new Vector2(_panel_start_position_x - curr_position, _main_panel.anchoredPosition.y);
            return false;
        }
        return true;
    }
    #endregion activeTutorial

    #region buttonFunctions
    public void OnExitButton_Click()
    {
        OnActive(false);
    }

    public void OnRightArrowButton_Click()
    {
        SetMoveRight();
    }

    public void OnLeftArrowButton_Click()
    {
        SetMoveLeft();
    }
    #endregion buttonFunctions

    /// <summary>
    /// The PRE_ states fade the backdrop and slide the panel, the ON_MOVING_ states only slide
    /// between pages, and ACTIVE and DEACTIVE are idle.
    /// </summary>
    public enum TutorialState
    {
        PRE_ACTIVE,
        ACTIVE,
        PRE_DEACTIVE,
        DEACTIVE,
        ON_MOVING_LEFT,
        ON_MOVING_RIGHT
    }
}
