/*
 * Plays a random bird call from session start until reset, at random intervals measured on the
 * master TimeManager clock.
 */
using UnityEngine;

public class BirdsSounds : MonoBehaviour 
{
    public AudioClip[] birdsClips;
    public AudioSource[] birdsSources;

    protected bool birdsCanSing; // rende possibile cantare dopo che è stato chiamato l'evento (l'isteresi viene gestita dal tempo creato randomicamente)
    protected float timer;
    protected float timeToSing;

    #region methods

    #endregion

    #region callbacks
    void OnInitSession()
    {
        birdsCanSing = true;
        StartTimer();
        SetNewTimeToSing();
    }

    void OnReset()
    {
        birdsCanSing = false;
        timeToSing = -1;
    }
    #endregion

    #region engine
    void Awake()
    {
        birdsCanSing = false;
        timeToSing = -1;

        for (int i = 0; i < birdsSources.Length; i++)
        {
            birdsSources[i].volume = 1;
            birdsSources[i].loop = false;
        }
    }


    void Update()
    {
        if (birdsCanSing)
        {
            float dTime = TimeManager.Instance.MasterSource.TotalTime;

            // timer marks the start of the current wait; for example, with timer 100 and
            // timeToSing 14.3, a call fires once TotalTime reaches 114.3, and the wait then
            // restarts with a new random length.
            if (dTime - timer >= timeToSing)
            {
                StartTimer();
                SetNewTimeToSing();

                int soundIdx = UnityEngine.Random.Range(0, birdsSources.Length);
                // Integer Random.Range leaves out 2, so only birdsClips[0] or birdsClips[1] are
                // used; the source is picked from all of birdsSources.
                birdsSources[soundIdx].clip = birdsClips[UnityEngine.Random.Range(0, 2)];
                SoundsManager.Instance.PlaySource(birdsSources[soundIdx]);
            }
        }
    }

    void StartTimer()
    {
        timer = TimeManager.Instance.MasterSource.TotalTime;
    }

    void SetNewTimeToSing()
    {
        // The float overload can return both ends, giving waits from 10 to 20 seconds.
        timeToSing = UnityEngine.Random.Range(10f, 20f);
    }

    #endregion
}
