/*
 * Plays a looping rain particle system and, while running, keeps three burst systems firing at
 * random UI positions. Play starts the rain and sets a flag. While that flag is set, Update waits
 * out each interval and then restarts any burst that is not emitting at a new spot. Stop turns off
 * emission on all four systems, stops them with their children and clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParticleFinishController : MonoBehaviour
{
    public ParticleSystem _particle_rain;
    public ParticleSystem _particle_1;
    public ParticleSystem _particle_2;
    public ParticleSystem _particle_3;

    public RectTransform _particle_rt_1;
    public RectTransform _particle_rt_2;
    public RectTransform _particle_rt_3;

    /// <summary>
    /// Time in milliseconds of the last burst check. Play does not reset it, so the first playing
    /// frame after a long idle fires at once.
    /// </summary>
    public float _current_time_wait_to_radom_pos;

    bool _is_playing;

    /// <summary>
    /// Update adds 750 to the y entry, so bursts land at x from -300 to 300 and y from 600 to 900.
    /// </summary>
    float[] _random_pos_x = new float[] { -300f, -200f, -100f, 0f, 100f, 150f, 200f, 300f };
    float[] _random_pos_y = new float[] { -150f, -100f, -50f, 0f, 25f, 50f, 100f, 150f };

    public float _time_wait_to_random_pos = 1000f;

    // Start is called before the first frame update
    void Start()
    {
        _current_time_wait_to_radom_pos = Time.time * 1000f;
        _is_playing = false;
    }

    public void Play()
    {
        _particle_rain.Play(true);
        _is_playing = true;
    }

    public void Stop()
    {
        var emission = _particle_rain.emission;

        emission.enabled = false;        
        _particle_rain.Stop(true);

        emission = _particle_1.emission;

        emission.enabled = false;
        _particle_1.Stop(true);

        emission = _particle_2.emission;

        emission.enabled = false;
        _particle_2.Stop(true);

        emission = _particle_3.emission;

        emission.enabled = false;
        _particle_3.Stop(true);

        _is_playing = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!_is_playing) return;

        if (Time.time * 1000f - _current_time_wait_to_radom_pos >= _time_wait_to_random_pos)
        {
            // The int overload of Random.Range excludes 8, keeping indices inside the tables. A
            // new pair is drawn for each system even if that system is skipped.
            int posX_index = Random.Range(0, 8);
            int posY_index = Random.Range(0, 8);

            if(!_particle_1.isEmitting)
            {
                _particle_rt_1.anchoredPosition = new Vector2(_random_pos_x[posX_index], 750f + _random_pos_y[posY_index]);

                _particle_1.Play();
            }

            posX_index = Random.Range(0, 8);
            posY_index = Random.Range(0, 8);

            if (!_particle_2.isEmitting)
            {
                _particle_rt_2.anchoredPosition = new Vector2(_random_pos_x[posX_index], 750f + _random_pos_y[posY_index]);

                _particle_2.Play();
            }

            posX_index = Random.Range(0, 8);
            posY_index = Random.Range(0, 8);

            if (!_particle_3.isEmitting)
            {
                _particle_rt_3.anchoredPosition = new Vector2(_random_pos_x[posX_index], 750f + _random_pos_y[posY_index]);

                _particle_3.Play();
            }

            // The timer resets even if every burst was still emitting, so a busy system waits a
            // full interval instead of retrying each frame.
            _current_time_wait_to_radom_pos = Time.time * 1000f;
        }
    }
}
