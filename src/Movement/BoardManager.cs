/*
 * Maps the TileAsset components on this object and its children into a 2D grid indexed by rounded
 * world x and z. It then answers movement questions: which cells a piece of a given size covers at
 * a position, and whether every one of them exists and accepts entry. When a move is carried out,
 * the previously covered tiles get OnLeave and the new ones OnEnter, with _currentlyOccupied
 * holding the covered cells between moves. Awake builds the grid and bounds, so it must run before
 * any query.
 */
namespace TwentyTwentyFive.Movement
{
using System;
using System.Collections.Generic;
using CS.AudioToolkit;
using UnityEngine;


public class BoardManager : MonoBehaviour
{
    [SerializeField]
    private int tileSize = 1;

    private TileAsset[] _tiles;
    private TileAsset[,] _grid; // Declare grid as a 2D array

    private List<Vector2Int> _currentlyOccupied = new();

    // The grid dimensions
    private int _smallestX;
    private int _biggestX;
    private int _smallestZ;
    private int _biggestZ;

    private void Awake() 
    {
        _tiles = GetComponentsInChildren<TileAsset>();

        AudioController.Play("WINFLUTE");

        // Initialize the grid dimensions
        _smallestX = int.MaxValue;
        _biggestX = int.MinValue;
        _smallestZ = int.MaxValue;
        _biggestZ = int.MinValue;

        // Calculate the grid dimensions
        foreach (TileAsset t in _tiles)
        {
            int posX = Mathf.RoundToInt(t.transform.position.x);
            if (posX < _smallestX)
                _smallestX = posX;
            if (posX > _biggestX)
                _biggestX = posX;

            int posZ = Mathf.RoundToInt(t.transform.position.z);
            if (posZ < _smallestZ)
                _smallestZ = posZ;
            if (posZ > _biggestZ)
                _biggestZ = posZ;
        }

        // Calculate grid width and length
        int gridWidth = Math.Abs(_biggestX - _smallestX);
        int gridLength = Math.Abs(_biggestZ - _smallestZ);

        // Initialize the grid
        int gridSizeX = gridWidth / tileSize + 1;
        int gridSizeZ = gridLength / tileSize + 1;
        _grid = new TileAsset[gridSizeX, gridSizeZ];

        // Assign tiles to the grid
        foreach (TileAsset t in _tiles)
        {
            // Equals (x - smallest) / tileSize for tiles on the grid step. Example: smallest x -2,
            // tile at 1, tileSize 1 gives index 3. If two tiles share a cell, only the later one
            // stays.
            int x = ((Mathf.RoundToInt(t.transform.position.x) + tileSize - _smallestX) / tileSize) - 1;
            int z = ((Mathf.RoundToInt(t.transform.position.z) + tileSize - _smallestZ) / tileSize) - 1;
            _grid[x, z] = t;
        }

        int rows = _grid.GetLength(0);
        int cols = _grid.GetLength(1);

        string grid = string.Empty;
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                grid += _grid[i, j] ? "1" : "0";
            }
            grid += Environment.NewLine;
        }
        Debug.Log(grid);

        AudioController.PlayMusic("Flute music");
    }

    private Vector2Int GridPosition(Vector3 worldPosition)
    {
        return new Vector2Int(
            ((Mathf.RoundToInt(worldPosition.x) + tileSize - _smallestX) / tileSize) - 1,
            ((Mathf.RoundToInt(worldPosition.z) + tileSize - _smallestZ) / tileSize) - 1
        );
    }
    public List<Vector2Int> PlayerHasMoved(Vector3 position, Vector3 size, bool actuallyDoMovement, GameObject player = null)
    {
        if (actuallyDoMovement)
        {
            // Leaving runs on the old cells before the new ones are computed and entered.
            LeaveOccupied(player);
        }

        // Footprint in tiles; only x and z decide the cells.
        Vector3Int dimension = new Vector3Int(
            Mathf.RoundToInt(size.x / tileSize),
            Mathf.RoundToInt(size.y / tileSize),
            Mathf.RoundToInt(size.z / tileSize)
        );
        List<Vector2Int> occupied = new List<Vector2Int>();

        if (dimension.x == 1 && dimension.z == 1)
        {
            occupied.Add(GridPosition(position));
            if (actuallyDoMovement)
            {
                _currentlyOccupied = occupied;
                EnterOccupied(player);
            }
            return occupied;
        }

        // Cells are sampled at tile centres, starting half the footprint before position. Example:
        // size x 2 at x 3.5 with tileSize 1 starts at 2.5, giving centres 3 and 4.
        float offsetX = (dimension.x / 2f) * tileSize;
        float offsetZ = (dimension.z / 2f) * tileSize;
        float worldX = position.x - offsetX;
        float worldZ = position.z - offsetZ;

        for (int x = 0; x < dimension.x; x++)
        {
            int newWorldX = Mathf.RoundToInt(worldX + x * tileSize + tileSize / 2f);
            for (int z = 0; z < dimension.z; z++)
            {
                int newWorldZ = Mathf.RoundToInt(worldZ + z * tileSize + tileSize / 2f);
                occupied.Add(GridPosition(new Vector3(newWorldX, 0, newWorldZ)));
            }

        }

        if (actuallyDoMovement)
        {
            _currentlyOccupied = occupied;
            EnterOccupied(player);
        }

        return occupied;
    }

    private void LeaveOccupied(GameObject player)
    {
        if (_grid == null)
        {
            return;
        }

        // Indexes the grid without bounds checks, so a move should be carried out only for cells
        // that CanMoveInDirection accepted.
        foreach (var occupied in _currentlyOccupied)
        {
            _grid[occupied.x, occupied.y].OnLeave(player);
        }
    }

    private void EnterOccupied(GameObject player)
    {
        if (_grid == null)
        {
            return;
        }
        
        foreach (var occupied in _currentlyOccupied)
        {
            _grid[occupied.x, occupied.y].OnEnter(player);
        }
    }

    public bool CanMoveInDirection(Vector3 comingFrom, Vector3 steppingInto, Vector3 size)
    {
        // Passing false only computes cells and leaves occupancy and tiles untouched.
        List<Vector2Int> occupied = PlayerHasMoved(steppingInto, size, false, null);
        // A single cell counts as standing and more cells as lying, so a 2x1 footprint is lying.
        Orientation orientation = occupied.Count == 1 ? Orientation.Standing : Orientation.Lying;

        foreach (var cell in occupied)
        {
            if (cell.x < 0 || cell.y < 0 || cell.x >= _grid.GetLength(0) || cell.y >= _grid.GetLength(1))
            {
                return false;
            }

            TileAsset tile = _grid[cell.x, cell.y];
            // A null or destroyed tile, or one that refuses, rejects the whole move; comingFrom
            // goes through the same index conversion.
            if (!tile || !tile.CanEnter(GridPosition(comingFrom), cell, orientation))
            {
                return false;
            }
        }

        return true;
    }
}
}
