/*
 * Tracks contacts between scene objects by turning raycast hits into impact objects and updating
 * them on each idle tick. Add picks the impact type from the layers of both sides and uses
 * Contains to skip a pair that is already tracked. OnIdle does nothing until Start has been
 * called, then updates every non-null impact and handles removals that Remove has queued.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImpactManager
{
    public enum LAYER
    {
        Environment = 8,
        Car = 9,
        Player = 10,
        Obstacle = 11
    }

    private bool _start;
    /// <summary>
    /// Created on the first access to Instance, without locking.
    /// </summary>
    static ImpactManager _instance = null;
    List<Impact> _impactList = new List<Impact>();
    /// <summary>
    /// IDs queued by Remove, handled oldest first, one per OnIdle call.
    /// </summary>
    List<int> _waitForRemoveIDList = new List<int>();

    public static ImpactManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new ImpactManager();
            }

            return _instance;
        }
    }

    public void Init()
    {
    }

    public void Start()
    {
        _start = true;
    }

    public void Add(Transform self, RaycastHit hit)
    {
        Transform targetTr = null;
        int selfLayer = self.gameObject.layer;
        int targetLayer = hit.transform.gameObject.layer;

        Impact impact = null;
        if((selfLayer == (int)LAYER.Car || selfLayer == (int)LAYER.Player) &&
            (targetLayer == (int)LAYER.Car || targetLayer == (int)LAYER.Player))
        {
            // For car/player targets, the hit collider's grandparent is used as the target
            // transform.
            targetTr = hit.transform.parent.parent;

            if(!Contains(self, targetTr))
            {
                impact = new Car2CarImpact(self, targetTr); 
            }
        }
        else if( (selfLayer == (int)LAYER.Car || selfLayer == (int)LAYER.Player) &&
                 (targetLayer != (int)LAYER.Car && targetLayer != (int)LAYER.Player) ||
                 (selfLayer != (int)LAYER.Car && selfLayer != (int)LAYER.Player) &&
                 (targetLayer == (int)LAYER.Car || targetLayer == (int)LAYER.Player))
        {
            targetTr = hit.transform;
            if(!Contains(self, targetTr))
            {
                impact = new Car2OtherImpact(self, targetTr);
            }
        }
        // If neither branch builds an impact, a null entry is added; Contains and OnIdle drop such
        // entries later.
        _impactList.Add(impact);
    }

    public void Remove(int impactID)
    {
        if(!_waitForRemoveIDList.Contains(impactID))
            _waitForRemoveIDList.Add(impactID);
    }

    public void OnIdle()
    {
        if(_start)
        {
            for(int i = 0; i < _impactList.Count; i++)
            {
                if(_impactList[i] != null)
                {
                    _impactList[i].Update();
                }
            }

            // Scanning from the end, null entries are removed on the way until an impact matching
            // the first queued ID is removed; an unmatched ID stays queued.
            if(_waitForRemoveIDList.Count > 0)
            {
                for(int i = _impactList.Count - 1; i >= 0; i--)
                {
                    if(_impactList[i] == null)
                    {
                        _impactList.RemoveAt(i);
                    }
                    else if(_impactList[i].ID == _waitForRemoveIDList[0])
                    {
                        _impactList.RemoveAt(i);
                        _waitForRemoveIDList.RemoveAt(0);
                        break;
                    }
                }
            }
        }
    }

    bool Contains(Transform o1, Transform o2)
    {
        for(int i = 0; i < _impactList.Count; i++)
        {
            if(_impactList[i] == null)
            {
                _impactList.RemoveAt(i);
                // Stepping back keeps the search on the element that shifted into this slot.
                i--;
            }
            else if(_impactList[i].Equal(o1, o2))
            {
                return true;
            }
        }

        return false;
    }
}
