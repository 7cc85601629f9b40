/*
 * Controls when a pooled effect object is removed and where it sits each frame. `_update` applies
 * the rules of the configured life mode. Depending on the mode, the effect goes when the owner
 * actor is gone, when the owner stops being a registered world object, when the owner's act
 * changes from the one active at startup, when the owner enters a hit or death state, or when a
 * timer runs out. `removeThis` resets the effect and hands it to a remove callback, a cancel
 * callback or the `EffectPlayer` pool. `_lateUpdate` makes the effect follow an attached node, or
 * pins its Y coordinate. The expected call order is `StartupInitialize`, then the optional
 * `SetNodeOffsetRTS` and `SetRemoveAction`.
 */
namespace App
{
    using App.ActorCartridge;
    using App.Core;
    using Rensaren.GameFrame;
    using System;
    using UniRx;
    using UnityEngine;

    internal class EffectController : LauncherCartridgeBase<EffectController>
    {
        private Actor m_owner;
        /// <summary>
        /// Selects which removal rules `_update` applies. A value outside the five handled modes
        /// never triggers removal on its own.
        /// </summary>
        private ActPlaybackEffect.EffectParameter.LifeMode m_lifeMode;
        /// <summary>
        /// Remaining time, decremented only by the three timer-based modes. `removeThis` sets it to
        /// -1.
        /// </summary>
        private float m_lifeTime;
        /// <summary>
        /// The forced Y position is applied only while no node is attached, because the node branch
        /// in `_lateUpdate` takes precedence.
        /// </summary>
        private bool m_bForceYposition;
        private float m_forceYPosition;
        private System.Action m_removeAction;
        private System.Action m_removeCancelAction;
        private Transform m_node;
        private Quaternion m_nodeOffsetRotaion;
        private Vector3 m_nodeOffsetPosition;
        private Vector3 m_nodeOffsetScale;
        /// <summary>
        /// The owner's active act, captured by `StartupInitialize`. The shift-action modes compare
        /// the owner's current act against it on every update.
        /// </summary>
        private DataTableAct.ID m_startAction = DataTableAct.ID.NONE;

        public override void Register()
        {
            // Only the last two callback slots of `Entry` are filled. They receive a float that
            // `_update` and `_lateUpdate` treat as elapsed time.
            base.Entry(null, null, null, null, null, null, null, new Action<float>(this._update), new Action<float>(this._lateUpdate));
        }

        private void _update(float deltaTime)
        {
            // `isCanceled` decides which callback `removeThis` runs: true routes removal to the
            // cancel callback or the pool instead of the remove callback.
            bool shouldRemove = false;
            bool isCanceled = false;
            switch (this.m_lifeMode)
            {
                // Removes the effect when the owner is missing or unregistered, or when it enters
                // a damage, down, stun or dead state. A global kill request is the only case here
                // that counts as canceled.
                case ActPlaybackEffect.EffectParameter.LifeMode.KillByShiftDamageAction:
                    if (this.m_owner == null)
                    {
                        shouldRemove = true;
                    }
                    else if (!this.m_owner.worldObject.isWorldObject)
                    {
                        shouldRemove = true;
                    }
                    else if (this.m_owner.actPlayback.isAllEffectKillState)
                    {
                        // The all-effect kill request is treated as a cancellation, unlike the
                        // other removals in this mode.
                        shouldRemove = isCanceled = true;
                    }
                    else if (((this.m_owner.actPlayback.isState(ActPlaybackState.State.ActTypeDamage) || this.m_owner.actPlayback.isState(ActPlaybackState.State.ActTypeDown)) || this.m_owner.actPlayback.isState(ActPlaybackState.State.ActTypeStun)) || this.m_owner.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
                    {
                        shouldRemove = true;
                    }
                    break;

                // Keeps the effect only while the owner still plays the act that was active at
                // startup.
                case ActPlaybackEffect.EffectParameter.LifeMode.KillByShiftAction:
                    if (this.m_owner == null)
                    {
                        shouldRemove = true;
                    }
                    else if (!this.m_owner.worldObject.isWorldObject)
                    {
                        shouldRemove = true;
                    }
                    else if (this.m_owner.actPlayback.activeActID != this.m_startAction)
                    {
                        shouldRemove = true;
                    }
                    break;

                case ActPlaybackEffect.EffectParameter.LifeMode.EffectTime:
                    // Example: with a lifetime of 0.5 and a delta of 0.2 per call, the value goes
                    // 0.3, 0.1, then -0.1, so the effect is removed on the third call.
                    this.m_lifeTime -= deltaTime;
                    if (this.m_lifeTime <= 0f)
                    {
                        shouldRemove = true;
                    }
                    // In this mode a missing owner does not remove the effect. Only a
                    // node-attached effect whose owner is no longer a world object is cut short.
                    if ((this.m_owner != null) && (!this.m_owner.worldObject.isWorldObject && (this.m_node != null)))
                    {
                        shouldRemove = true;
                    }
                    break;

                case ActPlaybackEffect.EffectParameter.LifeMode.EffectTimeAndShiftAction:
                    this.m_lifeTime -= deltaTime;
                    if (this.m_lifeTime <= 0f)
                    {
                        shouldRemove = true;
                    }
                    // A missing owner or a changed act removes the effect. The world-object check
                    // is reached only when the act is unchanged.
                    if ((this.m_owner == null) || (this.m_owner.actPlayback.activeActID != this.m_startAction))
                    {
                        shouldRemove = true;
                    }
                    else if ((this.m_owner != null) && (!this.m_owner.worldObject.isWorldObject && (this.m_node != null)))
                    {
                        shouldRemove = true;
                    }
                    break;

                case ActPlaybackEffect.EffectParameter.LifeMode.EffectTimeAndShiftActionQuick:
                    this.m_lifeTime -= deltaTime;
                    if (this.m_lifeTime <= 0f)
                    {
                        shouldRemove = true;
                    }
                    // The effect survives only while the owner exists, still plays the start act,
                    // and has no pending act request. Any other state is a canceled removal.
                    if (((this.m_owner != null) && (this.m_owner.actPlayback.activeActID == this.m_startAction)) && (this.m_owner.actPlayback.requestActID == DataTableAct.ID.NONE))
                    {
                        if ((this.m_owner != null) && (!this.m_owner.worldObject.isWorldObject && (this.m_node != null)))
                        {
                            isCanceled = shouldRemove = true;
                        }
                        // Leaving the switch here skips the unconditional cancel below. A timer
                        // expiry in this branch therefore produces a non-canceled removal.
                        break;
                    }
                    isCanceled = shouldRemove = true;
                    break;
            }
            // Removal happens at most once per update, after all of the mode's checks have run.
            if (shouldRemove)
            {
                this.removeThis(isCanceled);
            }
        }

        private void _lateUpdate(float deltaTime)
        {
            // An attached node overrides the forced Y branch. The offset is expressed in the
            // node's scaled, rotated space.
            if (this.m_node != null)
            {
                Vector3 s = this.m_node.transform.lossyScale;
                Quaternion r = this.m_node.transform.rotation;
                Vector3 point = this.m_nodeOffsetPosition;
                point.x *= s.x;
                point.y *= s.y;
                point.z *= s.z;
                // Example: an offset of (0,1,0), a node lossyScale of (2,2,2), identity rotation
                // and a node at (5,0,0) place the effect at (5,2,0).
                Vector3 pp = (r * point) + this.m_node.transform.position;
                base.transform.SetPositionAndRotation(pp, r * this.m_nodeOffsetRotaion);
                s.x *= this.m_nodeOffsetScale.x;
                s.y *= this.m_nodeOffsetScale.y;
                s.z *= this.m_nodeOffsetScale.z;
                // The node's world scale times the offset scale is written to `localScale`. It
                // matches world scale only when the effect's own parent is unscaled.
                base.transform.localScale = s;
            }
            else if (this.m_bForceYposition)
            {
                // Only Y is overwritten. X and Z stay wherever other code has put them.
                Vector3 position = base.transform.position;
                position.y = this.m_forceYPosition;
                base.transform.position = position;
            }
        }

        public void SetRemoveAction(System.Action removeAction, System.Action removeCancelAction = null)
        {
            // `removeThis` never clears these callbacks, so a reused instance keeps them until
            // they are set again. Passing null for both sends removal to the pool.
            this.m_removeAction = removeAction;
            this.m_removeCancelAction = removeCancelAction;
        }

        public void StartupInitialize(ActPlaybackEffect.EffectParameter.LifeMode lifeMode, Actor actor, float lifeTime, bool bForceYposition = false, float forceYPosition = 0f)
        {
            this.m_owner = actor;
            this.m_lifeMode = lifeMode;
            this.m_lifeTime = lifeTime;
            this.m_bForceYposition = bForceYposition;
            this.m_forceYPosition = forceYPosition;
            // Clears any node from a previous use, so `SetNodeOffsetRTS` must be called after this
            // method for the effect to follow a node.
            this.m_node = null;
            if (this.m_owner != null)
            {
                // With a null owner, `m_startAction` keeps its earlier value, which is NONE after
                // `removeThis` or for a fresh instance.
                this.m_startAction = this.m_owner.actPlayback.activeActID;
            }
            base.enabled = true;
        }

        /// <summary>
        /// Clears state and disables before invoking callbacks so a callback that reuses this object
        /// starts from a reset state and stays enabled.
        /// </summary>
        private void removeThis(bool isCanceled = false)
        {
            this.m_node = null;
            this.m_owner = null;
            this.m_lifeTime = -1f;
            this.m_startAction = DataTableAct.ID.NONE;
            base.enabled = false;
            // Non-canceled removal with a remove callback calls that callback. Otherwise the
            // cancel callback runs if set; this also covers non-canceled removal with no remove
            // callback. Otherwise the object returns to the pool. A canceled removal with only a
            // remove callback set therefore ends in the pool.
            if ((this.m_removeAction != null) && !isCanceled)
            {
                this.m_removeAction();
            }
            else if (this.m_removeCancelAction != null)
            {
                this.m_removeCancelAction();
            }
            else
            {
                // Pooling is the fallback when neither callback applies.
                CartridgeBase<EffectPlayer>.Instance.RemoveAndToPool(base.gameObject);
            }
        }

        public void SetNodeOffsetRTS(Transform node, Quaternion nodeOffsetRotaion, Vector3 nodeOffsetPosition, Vector3 Scale)
        {
            // A null node is ignored, so any node attached earlier in the same use stays in
            // effect.
            if (node != null)
            {
                this.m_node = node;
                this.m_nodeOffsetRotaion = nodeOffsetRotaion;
                this.m_nodeOffsetPosition = nodeOffsetPosition;
                this.m_nodeOffsetScale = Scale;
            }
        }
    }
}
