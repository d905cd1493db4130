/*
 * Wraps an ordered list of LevelData assets and a list of worlds in one asset. List-style
 * operations are forwarded straight to the private level list, so callers can use the set much
 * like a List<LevelData>. FormerlySerializedAs keeps level lists that were saved under the old
 * field name. The unlock checks on World and LevelSet return true for every input.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Serialization;
using Object = UnityEngine.Object;
using IEnum = System.Collections.IEnumerable;
using IEnumer = System.Collections.IEnumerator;

public class LevelSet : ScriptableObject, IEnum
{
    [System.Serializable]
    public class World
    {
        public int index;
        public List<int> requiredStars;

        public World()
        {
        }

        public bool IsUnlocked()
        {
            return true;
        }
    }

    [FormerlySerializedAs("levelList")]
    [ContextMenuItem("Auto-Index", "AutoIndex"), SerializeField] List<LevelData> _levelList;

    [ContextMenuItem("Auto-Index", "AutoIndexWorlds"), SerializeField] List<LevelSet.World> _worlds;

    public List<LevelSet.World> worlds
    {
        get
        {
            return _worlds;
        }
    }

    public bool LevelIsStarUnlocked(int levelIndex)
    {
        return true;
    }

    public bool WorldIsStarUnlocked(int worldIndex)
    {
        return true;
    }

    public LevelData this[int key]
    {
        get
        {
            return _levelList[key];
        }
        set
        {
            _levelList[key] = value;
        }
    }

    public int Count
    {
        get
        {
            return _levelList.Count;
        }
    }

    public void Add(LevelData data)
    {
        _levelList.Add(data);
    }
    public bool Contains(LevelData data)
    {
        return _levelList.Contains(data);
    }
    public List<T> ConvertAll<T>(System.Converter<LevelData, T> converter)
    {
        return _levelList.ConvertAll<T>(converter);
    }
    public int FindLastIndex(System.Predicate<LevelData> match)
    {
        return _levelList.FindLastIndex(match);
    }
    public void RemoveAt(int index)
    {
        _levelList.RemoveAt(index);
    }

    /// <summary>
    /// Explicit implementation, so foreach works on the set but the method is not callable directly
    /// on LevelSet. It walks the list's enumerator and yields each element as LevelData.
    /// </summary>
    IEnumer IEnum.GetEnumerator()
    {
        IEnumer ie = (IEnumer)_levelList.GetEnumerator();
        while (ie.MoveNext())
        {
            yield return (ie.Current as LevelData);
        }
        yield break;
    }
}
