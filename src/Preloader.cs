/*
 * Initializes GameManager and AudioManager on Start, then loads build index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Preloader : MonoBehaviour
{
    private void Start()
    {
        SingletonDDOL<GameManager>.instance.Init();
        SingletonDDOL<AudioManager>.instance.Init();

        SceneManager.LoadScene(1);
    }
}
