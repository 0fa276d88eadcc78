/*
 * Keeps an animated object parked at (0,-50,0) until it has taken a set number of red or white
 * hits. After a delay it returns the object to its scene position, plays a start clip and then
 * switches to a looping clip. Awake must record the scene position before parking the object, and
 * OnReset parks it and disarms it again.
 */
using UnityEngine;

public class BoatWaterfall : MonoBehaviour
{
    public int targetHitsToActivate;

    public float activationDelay = 0.5f;
    protected float activationTime = -1;

    public Animation animComp;
    public AnimationClip startClip;
    public AnimationClip loopClip;

    protected int hitCount;

    protected Vector3 startPosition;

    #region callbacks

    void OnRedHit()
    {
        hitCount++;
        CheckActivation();
    }

    void OnWhiteHit()
    {
        hitCount++;
        CheckActivation();
    }

    void CheckActivation()
    {
        // The test is for equality, so it arms only when the count reaches the target; later hits
        // pass it by. For example, with a target of 3 and a delay of 0.5, a third hit at TotalTime
        // 12 arms activation for 12.5. With a target of 0, OnStartGameplay arms it right away,
        // because hitCount is 0 after a reset.
        if (hitCount == targetHitsToActivate)
            activationTime = TimeManager.Instance.MasterSource.TotalTime + activationDelay;
    }

    void OnReset()
    {
        hitCount = 0;
        activationTime = -1;
        // Parks the object at the same point as Awake; startPosition is kept from Awake, so a
        // later activation still restores the scene position.
        gameObject.transform.position = new Vector3(0, -50.0f, 0);
        animComp[startClip.name].speed = 0;
        animComp[startClip.name].normalizedTime = 0;
        animComp.playAutomatically = false;
        animComp.Stop();
    }

    void OnStartGameplay()
    {
        CheckActivation();
    }
    #endregion

    #region unity
    void Awake()
    {
        animComp.Stop();
        // Must be read before the move below, or the restore would return the object to the parked
        // spot.
        startPosition = gameObject.transform.position;
        gameObject.transform.position = new Vector3(0, -50f, 0);

    }

    void Start()
    {
    }

    void Update()
    {
        // Once the start clip is 95% through, it is rewound, frozen and stopped, and the loop clip
        // takes over. Before activation its speed is 0 and its time 0, so this check stays false.
        if (animComp[startClip.name].normalizedTime >= 0.95f)
        {
            animComp[startClip.name].normalizedTime = 0;
            animComp[startClip.name].speed = 0;
            animComp.Stop();
            animComp[loopClip.name].speed = 1;
            animComp.Play(loopClip.name);
        }


        float dTime = TimeManager.Instance.MasterSource.TotalTime;
        // activationTime is -1 when disarmed and a future TotalTime when armed; it is cleared
        // after firing so the start clip plays once.
        if (activationTime > 0 && dTime > activationTime)
        {
            gameObject.transform.position = startPosition;
            animComp.Play(startClip.name);
            animComp[startClip.name].speed = 1;
            activationTime = -1;
        }
    }

    #endregion
}
