/*
 * Stores one hex-grid level as an asset: metadata, localization string ids, camera settings and a
 * flat tile array laid out row by row, where index = row * columns + column. The column and row
 * counts are static, so every level shares them. Their setters and the Shift methods rebuild the
 * tile array through bbArrayUtility, then ValidateTiles fills null slots with empty tiles.
 * GetTilePosition turns an index into a position centred on the grid, and OnEnable upgrades older
 * assets by version number.
 */
using UnityEngine;
using System;

public class LevelData : ScriptableObject
{
    [Serializable]
    public class LevelTile
    {
        /// <summary>
        /// Compared against names such as "Null", "BerryBush", "Girl", "Cottage" and "Sprite";
        /// "Null" marks an empty cell.
        /// </summary>
        public string tileType = string.Empty;

        public int rotation;
        public int variant;

        /// <summary>
        /// Scene object for this cell, kept out of serialization so only the type, rotation and
        /// variant are saved.
        /// </summary>
        [NonSerialized]
        public HexTile tile;

        public LevelTile()
        {
            rotation = 0;
            variant = 0;
            tile = null;
            tileType = "Null";
        }
    }

    public string levelStringId = string.Empty;
    public int index;

    public int world;

    public string description;
    public string helpStringId;
    public Arena.Season season = Arena.Season.Summer;
    public string completeStringId;
    public string completeSound;

    /// <summary>
    /// Static, so the grid size is shared by all LevelData instances and by the static
    /// GetTilePosition.
    /// </summary>
    [SerializeField]
    static int _columns = 8;
    [SerializeField]
    static int _rows = 8;

    public int par;
    /// <summary>
    /// Stays -1 until OnEnable's version 2 upgrade copies par into it.
    /// </summary>
    public int ocdPar = -1;

    public float cameraDistance = 10f;
    public Vector3 cameraFocus = Vector3.zero;
    public float posX = 10f;
    public float posZ;

    [HideInInspector]
    public int levelVersion;
    public HelpManager helpManager;

    public LevelTile[] tiles;

    public string levelName
    {
        get
        {
            return GameLocalization.GetString(levelStringId);
        }
    }

    public string helpString
    {
        get
        {
            return GameLocalization.GetString(helpStringId);
        }
    }

    public string completeString
    {
        get
        {
            return GameLocalization.GetString(completeStringId);
        }
    }

    /// <summary>
    /// Recounts tiles of type "BerryBush" on every read.
    /// </summary>
    public int berries
    {
        get
        {
            int berries = 0;
            foreach (LevelTile l in tiles)
            {
                if (l.tileType == "BerryBush")
                {
                    berries++;
                }
            }
            return berries;
        }
    }

    public int columns
    {
        get
        {
            return _columns;
        }
        set
        {
            if (_columns == value)
            {
                return;
            }

            // Walks the rows, resizing at one position per row; a negative change starts at the
            // old last column and a positive one just past it. After each row the position
            // advances by the new column count, so it lands at the same column of the next row in
            // the already resized array. Example: going from 8 to 9 columns uses positions 8, 17,
            // 26 and so on.
            int add = value - _columns;
            int index = add < 0 ? _columns - 1 : _columns;
            _columns = value;

            for (int i = 0; i < _rows; i++)
            {
                tiles = bbArrayUtility<LevelTile>.ResizedAt(tiles, index, add);
                index += _columns;
            }
            ValidateTiles();
        }
    }

    public int rows
    {
        get
        {
            return _rows;
        }
        set
        {
            if (_rows == value)
            {
                return;
            }

            // Only the total length is set here, to rows * columns; any new slots are filled with
            // empty tiles by ValidateTiles.
            _rows = value;

            tiles = bbArrayUtility<LevelTile>.Resized(tiles, _rows * _columns);
            ValidateTiles();
        }
    }

    static float _midX;
    static float _midZ;

    /// <summary>
    /// Hex tiles sit 1.5 units apart in x and sqrt(3) apart in z, with odd columns pushed half a
    /// tile further in z; subtracting the mid values centres the grid on the origin. Example for
    /// 8x8: midX = 5.25, and index 9 is column 1, row 1, so x = 1.5 - 5.25 = -3.75 and z = 1.5 *
    /// sqrt(3) - 3.75 * sqrt(3), about -3.9.
    /// </summary>
    public static Vector3 GetTilePosition(int argIndex)
    {
        _midX = (float)(_columns - 1) * 1.5f * 0.5f;
        _midZ = ((float)(_rows - 1) * Mathf.Sqrt(3f) + Mathf.Sqrt(3f) * 0.5f) * 0.5f;

        int tileX = argIndex % _columns;
        int tileZ = (argIndex - tileX) / _columns;
        Vector3 position = Vector3.zero;
        float offsetZ = (tileX & 1) == 1 ? Mathf.Sqrt(3) * 0.5f : 0f;
        position.x = (float)tileX * 1.5f - _midX;
        position.z = (float)tileZ * Mathf.Sqrt(3) + offsetZ - _midZ;
        position.y = 0f;
        return position;
    }

    /// <summary>
    /// Counts "Girl", "Cottage" and "Sprite" tiles in one pass; the level is valid only with
    /// exactly one of each. The counts are returned whether or not the level is valid.
    /// </summary>
    public bool IsValidLevel(out int argGirl, out int argCottage, out int argEmpty)
    {
        argGirl = 0;
        argEmpty = 0;
        argCottage = 0;

        for (int i = 0; i < tiles.Length; i++)
        {
            switch (tiles[i].tileType)
            {
                case "Sprite":
                    argEmpty++;
                    break;
                case "Girl":
                    argGirl++;
                    break;
                case "Cottage":
                    argCottage++;
                    break;
            }
        }

        return argGirl == 1 && argCottage == 1 && argEmpty == 1;
    }

    public bool IsValidLevel()
    {
        int girl;
        int cottage;
        int empty;
        return IsValidLevel(out girl, out cottage, out empty);
    }

    /// <summary>
    /// Replaces null slots, such as those left by the resize and shift calls, with new tiles of
    /// type "Null".
    /// </summary>
    void ValidateTiles()
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            if (tiles[i] == null)
            {
                tiles[i] = new LevelTile();
                if (tiles[i].tile != null)
                {
                    DestroyImmediate(tiles[i].tile);
                }
            }
        }
    }

    /// <summary>
    /// Moves every row one cell, toward higher columns for a positive direction and toward lower
    /// columns otherwise. Nothing moves if any tile in the edge column that would be pushed off is
    /// non-empty. Each row gets one element inserted at one end and one deleted at the other, so
    /// the length stays rows * columns.
    /// </summary>
    public void ShiftColumns(int argDirection)
    {
        int i;
        if (argDirection > 0)
        {
            for (i = 0; i < _rows; i++)
            {
                if (tiles[i * _columns + _columns - 1].tileType != "Null")
                {
                    return;
                }
            }

            for (i = 0; i < _rows; i++)
            {
                tiles = bbArrayUtility<LevelTile>.Inserted(tiles, i * _columns, null);
                tiles = bbArrayUtility<LevelTile>.Deleted(tiles, i * _columns + _columns, 1);
            }


        }
        else
        {
            for (i = 0; i < _rows; i++)
            {
                if (tiles[i * _columns].tileType != "Null")
                {
                    return;
                }
            }

            for (i = 0; i < _rows; i++)
            {
                tiles = bbArrayUtility<LevelTile>.Inserted(tiles, i * _columns + _columns, null);
                tiles = bbArrayUtility<LevelTile>.Deleted(tiles, i * _columns, 1);
            }


        }
        ValidateTiles();
    }

    public void ShiftRows(int argDirection)
    {
        int i;
        if (argDirection > 0)
        {
            // A positive direction requires the last row to be empty, drops it and adds a row at
            // the front.
            int end = (_rows - 1) * _columns;
            int max = _rows * _columns;
            for (i = end; i < max; i++)
            {
                if (tiles[i].tileType != "Null")
                {
                    return;
                }
            }

            tiles = bbArrayUtility<LevelTile>.Deleted(tiles, (_rows - 1) * _columns, _columns);
            tiles = bbArrayUtility<LevelTile>.ResizedAt(tiles, 0, _columns);

        }
        else
        {
            // Otherwise the first row must be empty; a row is added at the end and the first row
            // is removed.
            for (i = 0; i < _columns; i++)
            {
                if (tiles[i].tileType != "Null")
                {
                    return;
                }
            }

            tiles = bbArrayUtility<LevelTile>.ResizedAt(tiles, _rows * _columns, _columns);
            tiles = bbArrayUtility<LevelTile>.Deleted(tiles, 0, _columns);
        }
        ValidateTiles();
    }

    /// <summary>
    /// Upgrades run in order: version 1 or lower forces an 8 by 8 grid, then anything below 2 seeds
    /// ocdPar from par. A version 0 asset goes through both steps in one call.
    /// </summary>
    void OnEnable()
    {
        if (levelVersion <= 1)
        {
            levelVersion = 1;
            columns = 8;
            rows = 8;
            Debug.Log(string.Format("{0} updated to version 1", levelName));
        }

        if (levelVersion < 2)
        {
            levelVersion = 2;
            ocdPar = par;
            Debug.Log(string.Format("{0} updated to version 2", levelName));
        }
    }

}
