/*
 * Places a list of objects on a local grid. Layout drops destroyed entries, optionally sorts them
 * by name, and maps each index to a row and column. It then sets localPosition from the offset,
 * the per-cell size and the parity offsets, keeping each object's z. Layout reruns on Start, on
 * inspector edits, when objects are set and when Size changes.
 */
using UnityEngine;
using UnityEngine.Serialization;

using System;
using System.Collections.Generic;

public class GridLayout : MonoBehaviour
{
    [SerializeField] [FormerlySerializedAs("offset")] Vector2             _offset = Vector2.zero;
    [SerializeField] [FormerlySerializedAs("size")] Vector2               _size = Vector2.zero;

    [SerializeField] [FormerlySerializedAs("object")] List<GameObject>    _objects;

    [SerializeField] [FormerlySerializedAs("columns")] int                _columns;
    [SerializeField] [FormerlySerializedAs("rows")] int                   _rows;
    [SerializeField] [FormerlySerializedAs("columnsFirst")] bool          _columnsFirst;
    [SerializeField] [FormerlySerializedAs("sorted")] bool                _sorted;

    [SerializeField] [FormerlySerializedAs("oddRowOffset")] Vector2       _oddRowOffset = Vector2.zero;
    [SerializeField] [FormerlySerializedAs("evenRowOffset")] Vector2      _evenRowOffset = Vector2.zero;
    [SerializeField] [FormerlySerializedAs("oddColumnOffset")] Vector2    _oddColumnOffset = Vector2.zero;
    [SerializeField] [FormerlySerializedAs("evenColumnOffset")] Vector2   _evenColumnOffset = Vector2.zero;

    public Vector2      Size { get { return _size; } set { _size = value; Layout(); } }

    public void SetObjects(List<GameObject> objects)
    {
        _objects = objects;

        Layout();
    }
    // Use this for initialization
    void Start()
    {
        Layout();
    }

    public void Layout()
    {
        if (_objects == null)
            return;

        // Destroyed objects compare equal to null, so they drop out before indices are assigned.
        _objects.RemoveAll((GameObject o) => { return o == null; });

        if (_sorted)
            _objects.Sort((GameObject x, GameObject y) => { return x.name.CompareTo(y.name); });
        
        int row, col;
        for (int i = 0; i < _objects.Count; i++)
        {
            // The count used depends on the order: _rows when columnsFirst is set, otherwise
            // _columns. Zero means no wrapping.
            if (_columnsFirst ? _rows > 0 : _columns > 0)
            {
                if (_columnsFirst)
                {
                    // The count is how many cells fill before the next line starts. With 3 and
                    // columnsFirst, index 4 gives row 1, column 1, and index 2 gives row 0, column
                    // 2.
                    row = i / _rows;
                    col = i % _rows;
                }
                else
                {
                    col = i / _columns;
                    row = i % _columns;
                }
            }
            else
            {
                // Without the count the order divides by, everything goes on a single line: along
                // x when columnsFirst is on, along y otherwise.
                if (_columnsFirst)
                {
                    col = i;
                    row = 0;
                }
                else
                {
                    col = 0;
                    row = i;
                }
            }

            // Bit 0 of the row and column picks the odd or even offsets. Row 1 gets the odd row
            // offset, rows 0 and 2 get the even one, and columns work the same way.
            _objects[i].transform.localPosition = new Vector3(_offset.x + (_size.x * col), _offset.y + (_size.y * row), _objects[i].transform.localPosition.z) +
                ((Vector3)_evenRowOffset * (1 - (row & 1))) + ((Vector3)_oddRowOffset * (row & 1)) + ((Vector3)_evenColumnOffset * (1 - (col & 1))) + ((Vector3)_oddColumnOffset * (col & 1));
        }
    }

    void OnValidate()
    {
        Layout();
    }
}
