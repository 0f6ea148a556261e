/*
 * A node of the map graph that holds its neighbors, the enemies that can appear there and its
 * terrain; clicking it asks MapManager to move the player there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapLocation : MonoBehaviour
{
    public enum TerrainType
    {
        Grass,
        Snow,
        Sand
    }

    public List<MapLocation> Neighbors;
    public List<Enemy> EnemyPool;

    public TerrainType Type;
    public int ToUnlock = -1;

    public Enemy GetEnemy()
    {
        // Picks uniformly from EnemyPool; an empty pool makes the index throw.
        return EnemyPool[UnityEngine.Random.Range(0,EnemyPool.Count)];
    }

    public bool IsNeighboring(MapLocation loc)
    {
        // Adjacency is one-way, because only this location's own list is checked.
        return Neighbors.Contains(loc);
    }

    public void OnMouseDown()
    {
        // Clicks are ignored while the options panel is open.
        if (GameManager.Instance.BlockInput()) { return; }
        // The map changes only when the move is accepted.
        if (MapManager.Instance.TryToMoveToLocation(this) && ToUnlock > 0)
        {
            MapManager.Instance.TransformMap(ToUnlock);
        }
    }

    void OnDrawGizmos()
    {
        if (Neighbors == null) { return; }
        foreach (var loc in Neighbors)
        {
            Gizmos.DrawLine(transform.position, loc.transform.position);
        }
    }

}
