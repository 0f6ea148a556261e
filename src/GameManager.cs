/*
 * Top-level controller that keeps one of the main menu, map and battle objects active and hides
 * changes behind a fade through black. DipToBlack fades Darkener in, runs the given action while
 * the screen is fully dark, then fades back out. StartGame, RestartGame and Quit go through it.
 * DoBattle and ReturnToMap switch state directly and set the matching music through AudioManager.
 * Escape toggles the options panel, and BlockInput reports whether that panel is open so that
 * other input can be ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public GameObject MainMenu;
    public OptionsManager Options;
    public MapManager Map;
    public BattleManager Battle;

    public CanvasGroup Darkener;
    public TypingText IntroText;

    const float FadeDuration = 0.5f;

    public enum SceneState
    {
        Main,
        Map,
        Battle
    }

    SceneState _state;

    public SceneState State
    {
        get => _state;
    }

    int _magnification;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            ShowOptions();
        }
    }

    public IEnumerator FadeToBlack(UnityAction done)
    {
        var t = Time.time + FadeDuration;
        Darkener.alpha = 0f;
        float a = 0f;
        while (Time.time < t)
        {
            // a falls from 1 to 0 over FadeDuration, so alpha rises from 0 to 1; with 0.2 s left,
            // a = 0.4 and alpha = 0.6.
            a = (t - Time.time) / FadeDuration;
            Darkener.alpha = 1f - a;
            yield return null;
        }

        Darkener.alpha = 1f;
        // The screen holds fully black for 0.3 s before the callback runs.
        yield return new WaitForSeconds(0.3f);
        done?.Invoke();
    }

    public IEnumerator FadeFromBlack(UnityAction done)
    {
        var t = Time.time + FadeDuration;
        Darkener.alpha = 0f;
        float a = 1f;
        while (Time.time < t)
        {
            a = (t - Time.time) / FadeDuration;
            Darkener.alpha = a;
            yield return null;
        }
        Darkener.alpha = 0f;
        yield return new WaitForSeconds(0.3f);
        done?.Invoke();
    }

    void DipToBlack(UnityAction done)
    {
        StartCoroutine(FadeToBlack(
            () =>
            {
                // The action runs before the fade-out starts, so whatever it switches happens
                // under full black; a whole dip takes about 1.6 s (0.5 + 0.3 each way).
                done?.Invoke();
                StartCoroutine(FadeFromBlack(null));
            }
        ));
    }

    void ShowOptions()
    {
        Options.gameObject.SetActive(!Options.gameObject.activeSelf);
    }

    public void StartGame()
    {
        DipToBlack(() =>
        {
            SwitchScene(SceneState.Map);
        });
    }

    public void RestartGame()
    {
        DipToBlack(() =>
        {
            SceneManager.LoadScene("Scenes/MainMenu");
        });
    }

    public void Quit()
    {
        DipToBlack(() =>
        {
            Application.Quit();
        });
    }

    public bool BlockInput()
    {
        return Options.gameObject.activeSelf;
    }

    public void DoBattle(Enemy enemy, MapLocation.TerrainType terrain)
    {
        AudioManager.Instance.PlayFightMusic();
        // The battle object is activated before its terrain is set and before InitBattle is
        // called.
        SwitchScene(SceneState.Battle);
        Battle.CurrentTerrain = terrain;
        Battle.InitBattle(enemy);
    }

    public void ReturnToMap()
    {
        AudioManager.Instance.PlayMenuMusic();
        SwitchScene(SceneState.Map);
    }

    void SwitchScene(SceneState s)
    {
        // Switching does not fade by itself; only callers routed through DipToBlack get the dark
        // cover.
        _state = s;
        switch (s)
        {
            case SceneState.Main:
                {
                    MainMenu.gameObject.SetActive(true);
                    Map.gameObject.SetActive(false);
                    Battle.gameObject.SetActive(false);
                    break;
                }

            case SceneState.Map:
                {
                    MainMenu.gameObject.SetActive(false);
                    Map.gameObject.SetActive(true);
                    Battle.gameObject.SetActive(false);
                    break;
                }

            case SceneState.Battle:
                {
                    MainMenu.gameObject.SetActive(false);
                    Map.gameObject.SetActive(false);
                    Battle.gameObject.SetActive(true);
                    break;
                }
            default: break;

        }
    }
}
