using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs a battle between the human player and a copy of an enemy from a location's pool: the
/// player's action menu, the enemy's turn, then victory (back to the map) or defeat (restart).
/// </summary>
public class BattleManager : MonoBehaviour
{
    public static BattleManager Instance;
    public Player HumanPlayer;
    public GameObject BubbleAttack;
    public Transform EnemySpot;
    public InfoMeter EnemyInfo;
    public TypingText MessageBoxText;
    public GameObject ActionMenu;

    public GameObject GrassBackground;
    public GameObject SnowBackground;
    public GameObject SandBackground;

    public MapLocation.TerrainType CurrentTerrain;

    /// <summary>
    /// How long a typed message stays before the battle goes on.
    /// </summary>
    public float MessageDelay = 1f;

    Enemy _enemy;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
    }

    /// <summary>
    /// The enemy is a prefab from the pool, so a copy of it fights; its meter is updated once its
    /// Start has filled HP and MP, after the announcement.
    /// </summary>
    public void InitBattle(Enemy enemy)
    {
        _enemy = Instantiate(enemy, EnemySpot.position, Quaternion.identity);
        _enemy.Info = EnemyInfo;

        GrassBackground.SetActive(CurrentTerrain == MapLocation.TerrainType.Grass);
        SnowBackground.SetActive(CurrentTerrain == MapLocation.TerrainType.Snow);
        SandBackground.SetActive(CurrentTerrain == MapLocation.TerrainType.Sand);
        ActionMenu.SetActive(false);

        ShowMessage("A wild " + _enemy.Name + " appears!", () =>
        {
            EnemyInfo.UpdateInfo(_enemy);
            HumanPlayer.Info.UpdateInfo(HumanPlayer);
            ActionMenu.SetActive(true);
        });
    }

    /// <summary>
    /// Called by the action menu's buttons; the menu stays hidden until the player's next turn.
    /// </summary>
    public void PlayerAction(Entity.Actions action)
    {
        ActionMenu.SetActive(false);
        switch (action)
        {
            case Entity.Actions.Attack:
                {
                    var dmg = HumanPlayer.Attack(_enemy);
                    ShowMessage(HumanPlayer.Name + " attacks " + _enemy.Name + " for " + dmg + " damage!", EnemyTurn);
                    break;
                }
            case Entity.Actions.Defend:
                {
                    HumanPlayer.Defend();
                    ShowMessage(HumanPlayer.Name + " defends!", EnemyTurn);
                    break;
                }
            case Entity.Actions.Item:
                {
                    var item = HumanPlayer.GetItem();
                    var effect = Instantiate(item.EffectPrefab, _enemy.transform.position, Quaternion.identity);
                    StartCoroutine(Delay(1f, () => { Destroy(effect); }));
                    _enemy.DecrementHP(item.Damage);
                    ShowMessage(item.Message, EnemyTurn);
                    break;
                }
            default: break;
        }
    }

    void EnemyTurn()
    {
        if (_enemy.IsDead())
        {
            AudioManager.Instance.PlayVictoryMusic();
            ShowMessage(_enemy.Name + " is defeated!", () =>
            {
                Destroy(_enemy.gameObject);
                GameManager.Instance.ReturnToMap();
            });
            return;
        }

        _enemy.TakeAction(HumanPlayer, () =>
        {
            if (HumanPlayer.IsDead())
            {
                AudioManager.Instance.PlayDefeatMusic();
                ShowMessage(HumanPlayer.Name + " is defeated...", GameManager.Instance.RestartGame);
            }
            else
            {
                ActionMenu.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Types the message in the battle's message box, then waits MessageDelay so that it can be
    /// read, then calls done.
    /// </summary>
    public void ShowMessage(string message, UnityAction done)
    {
        MessageBoxText.ShowText(message, () => { StartCoroutine(Delay(MessageDelay, done)); });
    }

    public IEnumerator Delay(float seconds, UnityAction done)
    {
        yield return new WaitForSeconds(seconds);
        done?.Invoke();
    }
}
