/*
 * Plays a tap-driven intro made of pages, each a list of UI blocks, revealed one block at a time.
 * StartIntro resets to the first block of the first page and enters PRE_ACTIVE. Update then fades
 * in that page's own Image, scales each block from 3 down to 1, and after each block parks in a
 * waiting state. OnPointerDown is the only way out of those states: a tap starts the next block,
 * slides a finished page 1334 units left, or, after the last block, starts a closing slide that
 * ends by deactivating this object. All three animations work the same way: a counter advanced by
 * frame time is fed, with an offset, to Quart.EaseInOut.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class IntroStoryController : MonoBehaviour, IPointerDownHandler {
	/// <summary>
	/// Pages in play order. Each page needs at least one block, and StartIntro needs the first page
	/// to carry a RectTransform and an Image.
	/// </summary>
	public List<IntroStoryPageController> _list_pages;

	#region PANEL VALUE ANIMATION

	//Public variable
	public float _time_wait_for_next_block = 500;
	public float _time_wait_for_next_page = 1000;
	/// <summary>
	/// Durations are in seconds, because the animations add Time.deltaTime to their counters.
	/// </summary>
	public float _panel_scaling_duration = 0.5f;
	public float _panel_moving_duration = 0.6f;
	public float _fill_dark_duration = 1;

	//Private variable
	float _panel_scaling_current_duration;
	/// <summary>
	/// Scale runs from start to start + offset, where offset is target minus start, so 3 to 1 gives
	/// an offset of -2.
	/// </summary>
	float _panel_start_scale_value;
	float _panel_target_scale_value;
	float _panel_scale_offset;

	float _panel_moving_current_duration;
	float _panel_start_position_x;
	float _panel_target_position_x;
	float _panel_moving_offset_x;

	Image _fill_dark_image;
	float _fill_dark_current_duration;
	/// <summary>
	/// Opacity is kept on a 0–255 scale and divided by 255 when applied.
	/// </summary>
	float _fill_dark_start_opacity;
	float _fill_dark_target_opacity;
	float _fill_dark_offset;

	int _current_page_index;
	int _current_block_index;
	IntroStoryState _current_state;

	RectTransform _current_block;
	Image _current_block_image;
	RectTransform _current_page;
	float _current_wait_time;
	#endregion

	/// <summary>
	/// Turns true on the tap that enters FINISH, before the closing slide ends and the object
	/// deactivates.
	/// </summary>
	public bool IsFinish() {
		return  _current_state == IntroStoryState.FINISH;
	}

	public void StartIntro() {
		_current_page_index = 0;
		_current_block_index = 0;
		// Throws an index error if the page list or the first page's block list is empty.
		_current_block = _list_pages[_current_page_index]._list_blocks[_current_block_index];
		_current_page = _list_pages[_current_page_index].gameObject.GetComponent<RectTransform>();
		_current_page.gameObject.SetActive(true);

		_fill_dark_image = _list_pages[_current_page_index].gameObject.GetComponent<Image>();
		_fill_dark_image.color = new Color(_fill_dark_image.color.r,
										   _fill_dark_image.color.g,
										   _fill_dark_image.color.b, 0);
		
		_fill_dark_current_duration = 0;
		_fill_dark_start_opacity = 0;
		// With a start of 0 and a target of 255, the offset is 255, which FillDarkPanel maps to a
		// full alpha of 1.
		_fill_dark_target_opacity = 255;
		_fill_dark_offset = _fill_dark_target_opacity - _fill_dark_start_opacity;

		Image img = gameObject.GetComponent<Image>();
		// Lets this object's Image receive the pointer events that OnPointerDown relies on.
		img.raycastTarget = true;

		// Update does nothing until this is set, because the field starts at STOP, which has the
		// value 0.
		_current_state = IntroStoryState.PRE_ACTIVE;
	}

	void Update () {
		if(_current_state == IntroStoryState.PRE_ACTIVE) {
			if(FillDarkPanel()) {

				// Only the first block of the first page enters PLAY from here. Later blocks come
				// through OnPointerDown or the MOVEPAGE branch.
				_current_block_image = _current_block.gameObject.GetComponent<Image>();
				_current_block_image.color = new Color(_current_block_image.color.r,
											           _current_block_image.color.g,
											           _current_block_image.color.b, 1);
				
				_panel_scaling_current_duration = 0;
				_panel_start_scale_value = 3;
				_panel_target_scale_value = 1;
				_panel_scale_offset = _panel_target_scale_value - _panel_start_scale_value;

				_current_block.localScale = new Vector3(_panel_start_scale_value,
														_panel_start_scale_value,
														_panel_start_scale_value);
				_current_state = IntroStoryState.PLAY;
			}
		} else if(_current_state == IntroStoryState.PLAY) {
			if(ScalingBlock()) {

				// True when the block just scaled was the last one on its page. For example, a
				// page with 3 blocks reaches this at index 2, since 2 >= 2.
				if(_current_block_index >= _list_pages[_current_page_index]._list_blocks.Count - 1) {
					if(_current_page_index >= _list_pages.Count - 1) {
						// The closing slide is prepared here so that the FINISH branch can run
						// MovePage as soon as the tap arrives.
						_current_state = IntroStoryState.PRE_FINISH;					
						_panel_moving_current_duration = 0;
						_panel_start_position_x = 0;
						_panel_target_position_x = -1334;
						_panel_moving_offset_x = _panel_target_position_x - _panel_start_position_x;
					}

					else {
						// The next page is activated now, and its block 0 waits for the tap that
						// starts the slide.
						_current_page_index++;
						_list_pages[_current_page_index].gameObject.SetActive(true);
						_current_block_index = 0;
						_current_state = IntroStoryState.WAIT_PAGE;
						_current_wait_time = Time.time * 1000;
					}
				}
				else {
					// Only the index advances here. _current_block is reloaded from it when the
					// tap arrives.
					_current_block_index ++;
					_current_state = IntroStoryState.WAIT_BLOCK;
					_current_wait_time = Time.time * 1000;
				}
			}

		} else if(_current_state == IntroStoryState.WAIT_BLOCK) {

		} else if(_current_state == IntroStoryState.WAIT_PAGE) {

		} else if(_current_state == IntroStoryState.MOVEPAGE) {
			// _current_page still refers to the finished page, so that page is the one that
			// slides. It is replaced only after the slide ends.
			if(MovePage()) {
				_current_block = _list_pages[_current_page_index]._list_blocks[_current_block_index];
				_current_block_image = _current_block.gameObject.GetComponent<Image>();
				_current_block_image.color = new Color(_current_block_image.color.r,
											           _current_block_image.color.g,
											           _current_block_image.color.b, 1);

				_current_page = _list_pages[_current_page_index].gameObject.GetComponent<RectTransform>();

				_panel_scaling_current_duration = 0;
				_panel_start_scale_value = 3;
				_panel_target_scale_value = 1;
				_panel_scale_offset = _panel_target_scale_value - _panel_start_scale_value;

				_current_block.localScale = new Vector3(_panel_start_scale_value,
														_panel_start_scale_value,
														_panel_start_scale_value);
				
				_current_state = IntroStoryState.PLAY;
			}
		} else if(_current_state == IntroStoryState.PRE_FINISH) {
		
		} else if(_current_state == IntroStoryState.FINISH) {
			if(MovePage()) {
				// Deactivating this object ends the intro and also stops Update.
				this.gameObject.SetActive(false);
			}

		}
	}

	/// <summary>
	/// Returns false on each frame it changes the scale, and true once the counter has passed the
	/// duration, so PLAY advances one frame after the last scale step. The time given to the easing
	/// is clamped to the duration, so the final step uses the full duration.
	/// </summary>
	public bool ScalingBlock() {
		float eased_value = 0;
		if(_panel_scaling_current_duration <= _panel_scaling_duration) {
			_panel_scaling_current_duration += Time.deltaTime;
			eased_value = (float)Quart.EaseInOut(_panel_scaling_current_duration > _panel_scaling_duration 
									  ? _panel_scaling_duration 
									  : _panel_scaling_current_duration, 
									  0, _panel_scale_offset, 
									  _panel_scaling_duration);
			_current_block.localScale = new Vector3(_panel_start_scale_value + eased_value, 
													_panel_start_scale_value + eased_value, 
													_panel_start_scale_value + eased_value);
			return false;

		}
		return true;
	}

	/// <summary>
	/// Steps the same way as ScalingBlock, but moves _current_page's anchored x away from the start
	/// while keeping y. With a start of 0 and an offset of -1334, the page moves toward x = -1334.
	/// </summary>
	public bool MovePage() {
		float eased_value = 0;
		if(_panel_moving_current_duration <= _panel_moving_duration) {
			_panel_moving_current_duration += Time.deltaTime;
			eased_value = (float)Quart.EaseInOut(_panel_moving_current_duration > _panel_moving_duration 
									  ? _panel_moving_duration
									  : _panel_moving_current_duration, 
									  0, _panel_moving_offset_x, 
									  _panel_moving_duration);
			_current_page.anchoredPosition = new Vector2(_panel_start_position_x + eased_value, _current_page.anchoredPosition.y);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Steps the same way, changing only the alpha of _fill_dark_image. An eased value of 255
	/// becomes an alpha of 1.
	/// </summary>
	public bool FillDarkPanel() {
		float eased_value = 0;
		if(_fill_dark_current_duration <= _fill_dark_duration) {
			_fill_dark_current_duration += Time.deltaTime;
			eased_value = (float)Quart.EaseInOut(_fill_dark_current_duration > _fill_dark_duration 
									  ? _fill_dark_duration 
									  : _fill_dark_current_duration, 0, _fill_dark_offset, 
									  _fill_dark_duration);
			_fill_dark_image.color = new Color(_fill_dark_image.color.r, 
											   _fill_dark_image.color.g, 
											   _fill_dark_image.color.b, eased_value / 255);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Taps in any state other than the three below are ignored, including taps during animations.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		if(_current_state == IntroStoryState.WAIT_BLOCK) {
			// Loads the block chosen by the index that the PLAY branch advanced.
			_current_block = _list_pages[_current_page_index]._list_blocks[_current_block_index];

			_current_block_image = _current_block.gameObject.GetComponent<Image>();
			_current_block_image.color = new Color(_current_block_image.color.r,
			_current_block_image.color.g,
			_current_block_image.color.b, 1);

			_panel_scaling_current_duration = 0;
			_panel_start_scale_value = 3;
			_panel_target_scale_value = 1;
			_panel_scale_offset = _panel_target_scale_value - _panel_start_scale_value;

			_current_block.localScale = new Vector3(_panel_start_scale_value,
			_panel_start_scale_value,
			_panel_start_scale_value);

			_current_state = IntroStoryState.PLAY;
		} else if(_current_state == IntroStoryState.WAIT_PAGE) {
			// Slide values are set here and used by the MOVEPAGE branch of Update.
			_panel_moving_current_duration = 0;
			_panel_start_position_x = 0;
			_panel_target_position_x = -1334;
			_panel_moving_offset_x = _panel_target_position_x - _panel_start_position_x;

			_current_state = IntroStoryState.MOVEPAGE;
		} else if (_current_state == IntroStoryState.PRE_FINISH) {
			// Starts the closing slide that the PLAY branch prepared.
			_current_state = IntroStoryState.FINISH;
		}

	}




	/// <summary>
	/// STOP is the value before StartIntro. WAIT_BLOCK, WAIT_PAGE and PRE_FINISH only wait for a
	/// tap.
	/// </summary>
	public enum IntroStoryState {
		STOP,
		PRE_ACTIVE,
		PLAY,
		WAIT_BLOCK,
		WAIT_PAGE,
		MOVEPAGE,
		PRE_FINISH,
		FINISH
	}
}
