using UnityEngine;

/// <summary>
/// A meeting of a car with another object. It is raised once, on its first update, and asks
/// ImpactManager to remove it once the two no longer meet.
/// </summary>
public class Impact
{
    private static int _nextID = 0;

    public int ID;
    protected Transform _self;
    protected Transform _target;
    private bool _raised;

    public Impact(Transform self, Transform target)
    {
        ID = ++_nextID;
        _self = self;
        _target = target;
    }

    public bool Equal(Transform a, Transform b)
    {
        return (_self == a && _target == b) || (_self == b && _target == a);
    }

    public void Update()
    {
        if (!_raised)
        {
            _raised = true;
            Debug.Log(string.Format("[Impact] {0} hit {1}", _self != null ? _self.name : "null", _target != null ? _target.name : "null"));
            Raise();
        }
        else if (!Meet())
        {
            ImpactManager.Instance.Remove(ID);
        }
    }

    protected virtual void Raise()
    {
    }

    /// <summary>
    /// The two meet while the bounds of their colliders overlap.
    /// </summary>
    private bool Meet()
    {
        if (_self == null || _target == null) return false;
        Collider a = Bounded(_self);
        Collider b = Bounded(_target);
        return a != null && b != null && a.enabled && b.enabled && a.bounds.Intersects(b.bounds);
    }

    private static Collider Bounded(Transform tf)
    {
        DynamicObject obj = tf.GetComponent<DynamicObject>();
        if (obj != null) return obj.ThisCollider;
        Collider collider = tf.GetComponent<Collider>();
        return collider != null ? collider : tf.GetComponentInChildren<Collider>();
    }
}
