// An effect an AnimationEvent plays and stops with a unit's actions (a muzzle flash, a trail).
using UnityEngine;

public abstract class MobAnimatorAbstractEffect : MonoBehaviour
{
    public abstract void Play(MobAnimator animator, Attackable target);

    public abstract void Stop(MobAnimator animator, Attackable target);
}
