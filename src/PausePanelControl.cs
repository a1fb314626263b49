/*
 * Animates a pause overlay through four states. SetActive and SetDeactive enter a PRE_ state and
 * reset the tween timers, and Update advances the tweens each frame. Opening fades a dark image in
 * and then slides the button panel up. Closing slides the panel down and then fades the image out.
 * When closing completes, both objects are hidden and the game manager's and player's pause are
 * cleared, so play resumes only after the animation ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePanelControl : MonoBehaviour
{
    public enum PausePanelState
    {
        PRE_ACTIVE, 
        ACTIVE, 
        PRE_DEACTIVE, 
        DEACTIVE
    }

    public float _button_panel_moving_duration = .5f;
    public float _fill_dark_duration = .5f;

    public PausePanelState _current_pause_panel_state;

    public RectTransform _button_panel_rt;
    float _button_panel_moving_current_duration;
    float _button_panel_start_position_y;
    float _button_panel_target_position_y;
    float _button_panel_moving_offset_y;

    public Image _fill_dark_image;
    float _fill_dark_current_duration;
    float _fill_dark_start_opacity;
    float _fill_dark_target_opacity;
    float _fill_dark_offset;

    // Start is called before the first frame update
    void Start()
    {
        _current_pause_panel_state = PausePanelState.DEACTIVE;

        _fill_dark_image.gameObject.SetActive(false);
        _button_panel_rt.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if(_current_pause_panel_state == PausePanelState.PRE_ACTIVE
            || _current_pause_panel_state == PausePanelState.PRE_DEACTIVE)
        {
            bool check = true;

            if(_current_pause_panel_state == PausePanelState.PRE_ACTIVE)
            {
                // Because of the else-if, the second tween is not called until the first returns
                // true, so the two run one after the other.
                if (!FillDarkPanel())
                {
                    check = false;
                }
                else if(!MoveButtonPanel())
                {
                    check = false;
                }
            }
            else
            {
                if (!MoveButtonPanel())
                {
                    check = false;
                }
                else if (!FillDarkPanel())
                {
                    check = false;
                }
            }

            if (check)
            {
                if (_current_pause_panel_state == PausePanelState.PRE_ACTIVE)
                {
                    _current_pause_panel_state = PausePanelState.ACTIVE;                   
                }
                else
                {
                    _current_pause_panel_state = PausePanelState.DEACTIVE;

                    _fill_dark_image.gameObject.SetActive(false);
                    _button_panel_rt.gameObject.SetActive(false);

                    GameManager.gameManage._is_pause_game = false;
                    PlayerController.player.SetPauseGame(false);
                }
            }
        }
    }

    public void SetActive()
    {
        _current_pause_panel_state = PausePanelState.PRE_ACTIVE;

        //button panel
        _button_panel_rt.anchoredPosition = new Vector2(_button_panel_rt.anchoredPosition.x, -470f);
        _button_panel_rt.gameObject.SetActive(true);

        // MoveButtonPanel subtracts the eased output from the start. Here start is -470, target
        // -30 and offset -440, so the panel ends at -470 - (-440) = -30.
        _button_panel_start_position_y = _button_panel_rt.anchoredPosition.y;
        _button_panel_target_position_y = _button_panel_rt.anchoredPosition.y + 440f;
        _button_panel_moving_offset_y = _button_panel_start_position_y - _button_panel_target_position_y;

        _button_panel_moving_current_duration = 0f;

        //fill dark panel
        _fill_dark_image.gameObject.SetActive(true);
        _fill_dark_image.color = new Color(_fill_dark_image.color.r, _fill_dark_image.color.g, _fill_dark_image.color.b, 0f);

        _fill_dark_current_duration = 0;
        _fill_dark_start_opacity = 0f;
        // Opacity is tracked on a 0 to 255 scale, so 179 gives an alpha of 179/255, about 0.70.
        _fill_dark_target_opacity = 179f;
        _fill_dark_offset = _fill_dark_target_opacity - _fill_dark_start_opacity;
    }

    public void SetDeactive()
    {
        _current_pause_panel_state = PausePanelState.PRE_DEACTIVE;

        _button_panel_start_position_y = _button_panel_rt.anchoredPosition.y;
        // Moves down 470 from wherever the panel now is. From -30 the offset is 470 and it ends at
        // -500, and SetActive puts it back to -470 before the next open.
        _button_panel_target_position_y = _button_panel_rt.anchoredPosition.y - 470f;
        _button_panel_moving_offset_y = _button_panel_start_position_y - _button_panel_target_position_y;

        _button_panel_moving_current_duration = 0f;

        _fill_dark_current_duration = 0;
        // Starts from the current alpha rescaled to 0 to 255, so closing mid-fade continues from
        // the present darkness instead of from 179.
        _fill_dark_start_opacity = _fill_dark_image.color.a * 255;
        _fill_dark_target_opacity = 0f;
        _fill_dark_offset = _fill_dark_target_opacity - _fill_dark_start_opacity;
    }

    public bool FillDarkPanel()
    {
        float output = 0f;

        // Every call that advances time returns false, including the one that passes the duration
        // and writes the final value. Only the next call returns true and leaves the color alone.
        if(_fill_dark_current_duration <= _fill_dark_duration)
        {
            _fill_dark_current_duration += Time.deltaTime;

            // Elapsed time is clamped so the easing call never gets a time past the duration when
            // deltaTime overshoots. Its arguments are time, start, change and duration.
            output = (float) Quart.EaseInOut(_fill_dark_current_duration > _fill_dark_duration ? _fill_dark_duration : _fill_dark_current_duration, _fill_dark_start_opacity, _fill_dark_offset, _fill_dark_duration);
            
            // The eased value, from start to target opacity, is divided by 255 to turn it into
            // Color's 0 to 1 alpha.
            _fill_dark_image.color = new Color(_fill_dark_image.color.r, _fill_dark_image.color.g, _fill_dark_image.color.b, output / 255);
            
            return false;
        }

        return true;
    }

    public bool MoveButtonPanel()
    {
        float output = 0f;

        if (_button_panel_moving_current_duration <= _button_panel_moving_duration)
        {
            _button_panel_moving_current_duration += Time.deltaTime;

            // Eases from 0 toward the stored offset, and the result is subtracted from the start
            // y. A negative offset moves the panel up and a positive one moves it down.
            output = (float) Quart.EaseInOut(_button_panel_moving_current_duration > _button_panel_moving_duration ? _button_panel_moving_duration : _button_panel_moving_current_duration, 0, _button_panel_moving_offset_y, _button_panel_moving_duration);

            _button_panel_rt.anchoredPosition = new Vector2(_button_panel_rt.anchoredPosition.x, _button_panel_start_position_y - output);

            return false;
        }

        return true;
    }
}
