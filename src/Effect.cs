/*
 * Starts and stops a GameObject's animators and particle systems as one effect. Awake caches the
 * object and collects every Animator and ParticleSystem in its hierarchy into an FxDetail.
 * IsPlaying guards Play and Stop, so repeated calls do nothing. Play activates the object,
 * restarts animators with Rebind, and starts idle particle systems. Stop only halts particle
 * systems, leaving the object active and the animators running.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特效脚本
/// </summary>
public class Effect : MonoBehaviour
{
    /// <summary>
    /// 正在播放
    /// </summary>
    public bool IsPlaying = false;
    /// <summary>
    /// 开启调试
    /// </summary>
    [SerializeField]
    private bool ShowDebugInfo = false;

    /// <summary>
    /// 物体
    /// </summary>
    private GameObject _gameObject;
    /// <summary>
    /// Built in Awake, so Play and Stop before Awake find it null and skip it.
    /// </summary>
    private FxDetail _fxDetail;

    /// <summary>
    /// 播放
    /// </summary>
    public void Play()
    {
        // A second Play while playing does nothing, so it cannot restart the effect. Call Stop
        // first.
        if (!IsPlaying)
        {
            if (_gameObject != null)
            {
                _gameObject.SetActive(true);
            }

            if (_fxDetail != null)
            {
                _fxDetail.Play();
            }

            IsPlaying = true;
        }
    }

    /// <summary>
    /// 停止
    /// </summary>
    public void Stop()
    {
        // Stop does not deactivate the object, so a later Play still finds it active.
        if (IsPlaying)
        {
            if (_fxDetail != null)
            {
                _fxDetail.Stop();
            }

            IsPlaying = false;
        }
    }

    #region logic
    private void Awake()
    {
        _gameObject = gameObject;
        _fxDetail = new FxDetail(transform);

        // Stop only acts if IsPlaying was saved as true, because it is guarded by that flag. A
        // fresh component starts with IsPlaying false and nothing to stop.
        Stop();
    }
    #endregion

    /// <summary>
    /// Holds the Animator and ParticleSystem components found under one transform and drives them
    /// as a group.
    /// </summary>
    public class FxDetail
    {
        public List<Animator> Animators = new List<Animator>();
        public List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();

        /// <summary>
        /// 构造
        /// </summary>
        public FxDetail(Transform tf)
        {
            EnumAllAnimator(tf);
            EnumAllParticleSystem(tf);
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            // Rebind resets each animator to its initial state, so the effect's animation starts
            // over on every Play.
            for (int i = 0; i < Animators.Count; i++)
            {
                Animators[i].Rebind();
            }
            for (int i = 0; i < ParticleSystems.Count; i++)
            {
                // Particle systems already playing are left alone rather than restarted.
                if (!ParticleSystems[i].isPlaying)
                {
                    ParticleSystems[i].Play();
                }
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // Only particle systems are stopped. Animators keep running until Play rebinds them.
            for (int i = 0; i < ParticleSystems.Count; i++)
            {
                if (ParticleSystems[i].isPlaying)
                {
                    ParticleSystems[i].Stop();
                }
            }
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~FxDetail()
        {
            // Runs when the garbage collector finalizes the FxDetail. It clears both lists and
            // drops their references.
            for (int i = 0; i < Animators.Count; i++)
            {
                Animators[i] = null;
            }
            Animators.Clear();
            Animators = null;

            for (int i = 0; i < ParticleSystems.Count; i++)
            {
                ParticleSystems[i] = null;
            }
            ParticleSystems.Clear();
            ParticleSystems = null;
        }

        /// <summary>
        /// 遍历父子节点中的所有animator组件
        /// </summary>
        /// <param name="tf"></param>
        private void EnumAllAnimator(Transform tf)
        {
            // Both searches take the root first, then each child depth-first, and collect every
            // component found on the whole hierarchy as it exists when Awake runs.
            Animator animator = tf.GetComponent<Animator>();
            if (animator != null)
            {
                Animators.Add(animator);
            }
            if (tf.childCount == 0)
            {
                return;
            }
            for (int i = 0; i < tf.childCount; i++)
            {
                EnumAllAnimator(tf.GetChild(i));
            }
        }

        /// <summary>
        /// 遍历父子节点中的所有particlesystem组件
        /// </summary>
        /// <param name="tf"></param>
        private void EnumAllParticleSystem(Transform tf)
        {
            // Collects particle systems using the same root-first, depth-first walk as
            // EnumAllAnimator.
            ParticleSystem particleSystem = tf.GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                ParticleSystems.Add(particleSystem);
            }
            if (tf.childCount == 0)
            {
                return;
            }
            for (int i = 0; i < tf.childCount; i++)
            {
                EnumAllParticleSystem(tf.GetChild(i));
            }
        }
    }
}
