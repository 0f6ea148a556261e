/*
 * Moves the player icon between connected map locations and starts a battle on arrival. A click
 * goes to TryToMoveToLocation, which accepts only a neighbor of the current node while no move is
 * running. MoveToTarget then glides the icon over MoveDuration, makes the target current and calls
 * GameManager.DoBattle. _currentNode, _targetNode and _isMoving are the state these steps share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MapManager : MonoBehaviour
{
    public static MapManager Instance;
    public List<MapLocation> Locations;
    public MapLocation StartNode;
    public PlayerMapIcon PlayerIcon;
    public GameObject ConnectionPrefab;

    public GameObject MapBackground;
    public GameObject MessageBox;
    public TypingText MessageBoxText;

    public GameObject MapClean;
    public GameObject MapDirty1;
    public GameObject MapDirty2;
    public GameObject MapDirty3;
    public GameObject MapDirty4;

    public float MoveDuration = 1f;

    bool _isMoving = false;

    MapLocation _currentNode;
    MapLocation _targetNode;

    public MapLocation CurrentNode
    {
        get => _currentNode;
    }

    void Awake()
    {
        if (Instance == null) { Instance = this; }
    }

    /// <summary>
    /// The background follows this component's enabled state, and disabling it also hides any open
    /// message box.
    /// </summary>
    void OnEnable()
    {
        MapBackground.SetActive(true);
    }

    void OnDisable()
    {
        MapBackground.SetActive(false);
        MessageBox.SetActive(false);
    }

    void Start()
    {
        ResetPlayerToStartNode();
    }

    void ResetPlayerToStartNode()
    {
        // Both references must be set; otherwise _currentNode stays null and the first move
        // attempt fails on it.
        if (PlayerIcon != null && StartNode != null)
        {
            PlayerIcon.transform.position = StartNode.transform.position;
            _currentNode = StartNode;
        }
    }

    public bool TryToMoveToLocation(MapLocation loc)
    {
        // True means the move has started, not that it has arrived; the _isMoving check rejects
        // clicks made during a move.
        if (_currentNode.IsNeighboring(loc) && !_isMoving)
        {
            _targetNode = loc;
            StartCoroutine(MoveToTarget(() =>
            {
                // MoveToTarget has already made the target current by now, so the enemy comes from
                // the destination's pool.
                var enemy = _currentNode.GetEnemy();
                GameManager.Instance.DoBattle(enemy, loc.Type);
            }
            ));
            return true;
        }
        else
        {
            Debug.LogError("Not accessible");
            return false;
        }
    }

    IEnumerator MoveToTarget(UnityAction done)
    {
        _isMoving = true;
        var t = Time.time + MoveDuration;
        while (Time.time < t)
        {
            // Lerp runs from target to current while a falls from 1 to 0, so the icon starts at
            // the current node; a quarter of the way in, a = 0.75, SmoothStep gives 0.84375, and
            // the icon is about 16% of the way along.
            float a = (t - Time.time) / MoveDuration;
            PlayerIcon.transform.position = Vector3.Lerp(_targetNode.transform.position, _currentNode.transform.position, Mathf.SmoothStep(0f, 1f, a));
            yield return null;
        }

        // Snaps to the exact target, since the last frame stops short, and clears _isMoving before
        // done runs.
        PlayerIcon.transform.position = _targetNode.transform.position;
        _currentNode = _targetNode;
        _isMoving = false;
        done();
    }

    public void TransformMap(int state)
    {
        // 0 hides all four overlays, 1 to 4 show only the matching overlay and play its Fade
        // animation, and any other value changes nothing.
        switch (state)
        {
            case 0:
                {
                    MapDirty1.SetActive(false);
                    MapDirty2.SetActive(false);
                    MapDirty3.SetActive(false);
                    MapDirty4.SetActive(false);
                    break;
                }
            case 1:
                {
                    MapDirty1.SetActive(true);
                    MapDirty2.SetActive(false);
                    MapDirty3.SetActive(false);
                    MapDirty4.SetActive(false);
                    MapDirty1.GetComponent<Animator>().Play("Fade", 0);
                    break;
                }
            case 2:
                {
                    MapDirty1.SetActive(false);
                    MapDirty2.SetActive(true);
                    MapDirty3.SetActive(false);
                    MapDirty4.SetActive(false);
                    MapDirty2.GetComponent<Animator>().Play("Fade", 0);
                    break;
                }
            case 3:
                {
                    MapDirty1.SetActive(false);
                    MapDirty2.SetActive(false);
                    MapDirty3.SetActive(true);
                    MapDirty4.SetActive(false);
                    MapDirty3.GetComponent<Animator>().Play("Fade", 0);
                    break;
                }
            case 4:
                {
                    MapDirty1.SetActive(false);
                    MapDirty2.SetActive(false);
                    MapDirty3.SetActive(false);
                    MapDirty4.SetActive(true);
                    MapDirty4.GetComponent<Animator>().Play("Fade", 0);
                    break;
                }
            default: break;
        }
    }
}
