/*
 * Runs a level through three events: restart, pause and complete. This object subscribes its own
 * handlers to them, and other components such as CanvasManager can subscribe too. Input and UI
 * call the Invoke and Input methods, and the handlers update Time.timeScale, the cursor and
 * GameManager.runStats. In speed-run mode, completing a level loads the next build index, and
 * restarting reloads build index 2.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class LevelManager : Singleton<LevelManager>
{
    [Header("Debug")]
    public bool levelCreationMode = false;

    [Header("Settings")]
    [SerializeField] AudioClip levelMusic;

    [Header("References")]
    public Transform playerStart;
    [SerializeField] Animator levelEndAnimator;
    [HideInInspector] public PlayerInput playerInput;

    [Header("Events")]
    [HideInInspector] public Action<bool> OnRestartEvent;
    [HideInInspector] public Action<bool> OnPauseEvent;
    [HideInInspector] public Action OnCompleteEvent;

    [Header("Accessors")]
    [HideInInspector] public bool isPaused = false;

    [Header("Private")]
    Coroutine levelEndAnimation;

    private void OnEnable()
    {
        if(!Singleton<LevelManager>.instance)
        {
            return;
        }

        Singleton<LevelManager>.instance.OnCompleteEvent += OnComplete;
        Singleton<LevelManager>.instance.OnPauseEvent += OnPause;
        Singleton<LevelManager>.instance.OnRestartEvent += OnReset;
    }
    private void OnDisable()
    {
        if (!Singleton<LevelManager>.instance)
        {
            return;
        }

        // The events are cleared outright, so handlers from other components are dropped together
        // with this object's own.
        Singleton<LevelManager>.instance.OnCompleteEvent = null;
        Singleton<LevelManager>.instance.OnPauseEvent = null;
        Singleton<LevelManager>.instance.OnRestartEvent = null;
    }

    public override void Init()
    {
        // OnEnable must have subscribed before Init runs, because invoking a null event throws.
        // Passing true makes OnReset only set the start time.
        OnRestartEvent.Invoke(true);

        Cursor.visible = SingletonDDOL<GameManager>.instance.settings.useCursorRotation;

        if(!levelCreationMode)
        {
            SingletonDDOL<AudioManager>.instance.musicSource.clip = levelMusic;
            SingletonDDOL<AudioManager>.instance.musicSource.Play();
        }

        Time.timeScale = 1;
    }

    public void OnPauseInput()
    {
        // Each press flips the pause state, and OnPause counts a pause only when it turns on.
        isPaused = !isPaused;
        OnPauseEvent.Invoke(isPaused);
    }
    public void OnRestartInput()
    {
        InvokeRestart();
    }



    public void InvokeResume()
    {
        // Setting isPaused here keeps the toggle in OnPauseInput in step when a resume comes from
        // a button.
        isPaused = false;
        OnPauseEvent.Invoke(false);
    }
    public void InvokeRestart()
    {
        OnRestartEvent.Invoke(false);
    }
    public void InvokeComplete()
    {
        OnCompleteEvent.Invoke();
    }



    public void OnReset(bool isInitReset)
    {
        if(!isInitReset)
        {
            SingletonDDOL<GameManager>.instance.runStats.isComplete = false;
            // Outside speed-run mode, a restart stays in the scene. It zeroes the pause count,
            // rewinds the end animation and unpauses in place.
            if(!SingletonDDOL<GameManager>.instance.isOnSpeedRunMode)
            {
                SingletonDDOL<GameManager>.instance.runStats.pauseCount = 0;


                if (levelEndAnimator != null)
                {
                    if (levelEndAnimation != null)
                    {
                        StopCoroutine(levelEndAnimation);
                    }

                    levelEndAnimator.SetTrigger("Reset");
                }

                InvokeResume();
            }
            else if (SingletonDDOL<GameManager>.instance.isOnSpeedRunMode)
            {
                SingletonDDOL<GameManager>.instance.runStats.pauseCount = 0;
                SingletonDDOL<GameManager>.instance.runStats.isComplete = false;
                // After this reload, Init on index 2 calls OnReset(true), and that sets the start
                // time again.
                SceneManager.LoadScene(2);
            }
        }
        
        // Example: in speed-run mode the timer starts only on index 2. Loading index 3 keeps the
        // earlier start time, so endTime on the last level measures the whole run.
        if(!SingletonDDOL<GameManager>.instance.isOnSpeedRunMode)
        {
            SingletonDDOL<GameManager>.instance.runStats.startTime = Time.time;
        }
        else if (SingletonDDOL<GameManager>.instance.isOnSpeedRunMode)
        {
            if (SceneManager.GetActiveScene().buildIndex == 2)
            {
                SingletonDDOL<GameManager>.instance.runStats.startTime = Time.time;
            }
        }
    }
    public void OnPause(bool isPaused)
    {
        if(isPaused)
        {
            Time.timeScale = 0;
            SingletonDDOL<GameManager>.instance.runStats.pauseCount++;
            Cursor.visible = true;
        }
        else
        {
            Time.timeScale = 1;
            Cursor.visible = SingletonDDOL<GameManager>.instance.settings.useCursorRotation;
        }
    }
    public void OnComplete()
    {
        SingletonDDOL<GameManager>.instance.runStats.endTime = Time.time;

        // In speed-run mode, every completion except the last loads the next level. isComplete is
        // set only when no next level exists.
        if (SingletonDDOL<GameManager>.instance.isOnSpeedRunMode)
        {
            if (HasNextLevel())
            {
                OnLoadNextLevel();
            }
            else
            {
                SingletonDDOL<GameManager>.instance.runStats.isComplete = true;
            }
        }
        else
        {
            SingletonDDOL<GameManager>.instance.runStats.isComplete = true;
        }


        Cursor.visible = true;

        if(levelEndAnimator != null)
        {
            levelEndAnimator.ResetTrigger("Reset");
            levelEndAnimation = StartCoroutine(DelayedEndAnimation());
        }
        else
        {
            Debug.LogWarning("End Face Animator Not Set");
        }
    }



    IEnumerator DelayedEndAnimation()
    {
        // Waits one second of scaled time, so the wait stalls while paused. A restart in that
        // second stops this coroutine in OnReset.
        yield return new WaitForSeconds(1);
        levelEndAnimator.SetTrigger("Start");
        yield break;
    }



    public bool HasNextLevel()
    {
        // Clamping to the range from 2 to the last index makes the last scene map to itself. With
        // 6 scenes, index 5 gives 5, so the method returns false.
        int nextIndex = Mathf.Clamp(SceneManager.GetActiveScene().buildIndex + 1, 2, SceneManager.sceneCountInBuildSettings - 1);
        if (nextIndex != SceneManager.GetActiveScene().buildIndex)
        {
            return true;
        }

        return false;
    }
    public void OnLoadNextLevel()
    {
        int nextIndex = Mathf.Clamp(SceneManager.GetActiveScene().buildIndex + 1, 2, SceneManager.sceneCountInBuildSettings - 1);
        if (nextIndex != SceneManager.GetActiveScene().buildIndex)
        {
            SceneManager.LoadScene(nextIndex);
        }

        // LoadScene completes later, so the restart here runs on the handlers of the current
        // scene.
        if(!SingletonDDOL<GameManager>.instance.isOnSpeedRunMode)
        {
            InvokeRestart();
        }
    }
    public void OnLevelQuit()
    {
        SceneManager.LoadScene(1);
    }
}
