/*
 * Keeps pools of big, medium and small ore pieces for the generator, treating any inactive object
 * as free. Only the big prefab is set directly, in ChangePooledResource; medium prefabs are
 * learned from the first new big ore's remains and small ones from the first new medium's, so a
 * size can be created only after the size above it. Big ores are capped at the generator's
 * maxItemsCount.
 */
using System.Collections.Generic;
using UnityEngine;
using Crusher;

[RequireComponent(typeof(OreGenerator))]
public class ObjectPool : MonoBehaviour
{
    public enum OreSize { SMALL_ORE, MEDIUM_ORE, BIG_ORE };
    private const int _BigOreHarcap = 6;
    private GameObject _BigOrePrefab;
    private List<GameObject> _MediumOrePrefab;
    private List<GameObject> _SmallOrePrefab;

    private List<GameObject> _BigOres = new List<GameObject>();
    private List<GameObject> _MediumOres = new List<GameObject>();
    private List<GameObject> _SmallOres = new List<GameObject>();

    private int _MediumListIterator;
    private int _SmallListIterator;

    private bool _CleaningPool;

    private void Awake()
    {
        _BigOres = new List<GameObject>();
        _MediumOres = new List<GameObject>();
        _SmallOres = new List<GameObject>();

        _MediumOrePrefab = new List<GameObject>();
        _SmallOrePrefab = new List<GameObject>();
        
        _SmallListIterator = 0;
        _MediumListIterator = 0;
    }

    /// <summary>
    /// Returns the first inactive object of that size, or a new one; null while the pool is being
    /// cleared or when no object can be created.
    /// </summary>
    public GameObject GetObjectFromPool(OreSize size)
    {
        if (_CleaningPool)
            return null;

        List<GameObject> list = size == OreSize.BIG_ORE ? _BigOres :
            size == OreSize.MEDIUM_ORE ? _MediumOres : _SmallOres;

        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].activeInHierarchy)
                return list[i];
        }
        return ExpandPool(size);
    }

    private GameObject ExpandPool (OreSize size)
    {
        GameObject newObject = null;
        // Once maxItemsCount big ores exist, no new one is made and null is returned, which makes
        // Generate skip that cycle.
        if (size == OreSize.BIG_ORE && _BigOres.Count < OreGenerator.Instance.maxItemsCount)
        {
            newObject = Instantiate(_BigOrePrefab);
            _BigOres.Add(newObject);
            if (_MediumOrePrefab.Count <= 0)
            {
                OreBreak broke = newObject.GetComponent<OreBreak>();
                for (int i = 0; i < broke.remains.Length; i++)
                {
                    _MediumOrePrefab.Add(broke.remains[i]);
                }
            }
        }

        if (size == OreSize.MEDIUM_ORE)
        {
            newObject = Instantiate(_MediumOrePrefab[_MediumListIterator]);
            _MediumOres.Add(newObject);
            // Prefab choice cycles round-robin; with 3 medium prefabs the iterator goes 0, 1, 2,
            // 0.
            _MediumListIterator = _MediumListIterator + 1 >= _MediumOrePrefab.Count ? 0 : _MediumListIterator + 1;
            if (_SmallOrePrefab.Count <= 0)
            {
                OreBreak broke = newObject.GetComponent<OreBreak>();
                for (int i = 0; i < broke.remains.Length; i++)
                {
                    _SmallOrePrefab.Add(broke.remains[i]);
                }
            }
        }

        if (size == OreSize.SMALL_ORE)
        {
            newObject = Instantiate(_SmallOrePrefab[_SmallListIterator]);
            _SmallOres.Add(newObject);
            _SmallListIterator = _SmallListIterator + 1 >= _SmallOrePrefab.Count ? 0 : _SmallListIterator + 1; 
        }
        return newObject;
    }

    /// <summary>
    /// Switches all pools to another ore: every pooled object is destroyed, the learned prefab
    /// lists and iterators are reset, and the lists restart empty so new pieces are built from the
    /// new big prefab.
    /// </summary>
    public void ChangePooledResource (Ore ore)
    {
        _CleaningPool = true;
        _BigOrePrefab = ore.bigOre;
        _MediumOrePrefab.Clear();
        _SmallOrePrefab.Clear();
        _MediumListIterator = 0;
        _SmallListIterator = 0;
        for (int i = 0; i < _SmallOres.Count; i++)
        {
            Destroy(_SmallOres[i].gameObject);
        }
        for (int i = 0; i < _MediumOres.Count; i++)
        {
            Destroy(_MediumOres[i].gameObject);
        }
        for (int i = 0; i < _BigOres.Count; i++)
        {
            Destroy(_BigOres[i].gameObject);
        }
        _BigOres = new List<GameObject>();
        _MediumOres = new List<GameObject>();
        _SmallOres = new List<GameObject>();
        _CleaningPool = false;
    }

}
