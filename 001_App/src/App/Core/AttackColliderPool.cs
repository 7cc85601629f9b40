/*
 * Keeps pre-built pools of trigger sphere and capsule colliders for attacks, so that no collider
 * objects are created while the game runs. Entry builds both stacks under one hidden root and
 * subscribes _update to the frame's fixed update. AllocCollider pops a collider of the requested
 * shape, sets its size and layer, and links it into the published list. _update, RemoveAllCollider
 * and RemoveColliderFromParenActor each walk that list and hand colliders to RemoveCollider, which
 * unlinks them and pushes them back onto their shape's stack.
 */
using System.Collections.Generic;
using UnityEngine;
using Rensaren.GameFrame;
using Rensaren.Core;
using UniRx;


namespace App.Core {
	/// <summary>
	/// コライドのプール化をする
	/// </summary>
	public class AttackColliderPool : CartridgeBase<AttackColliderPool> {

		/// <summary>
		/// コライダー種別
		/// </summary>
		public enum ColliderType {
			Default,
		}

		/// <summary>
		/// Object names given to every pooled collider; Clone copies the name, so all colliders of
		/// one shape share it.
		/// </summary>
		private const string kGameCapsuleObjectName = "attackCapsuleCollider";
		private const string kGameSphereObjectName	= "attackSphereCollider";
		private const string kRootGameObjectName    = "attackColliderRoot";

		/// <summary>
		/// Upper bound for allocColliderID, which wraps to 0 when the counter reaches this value.
		/// </summary>
		private const int kIDCountMax = 65535;

		private int m_colliderIDCounter;

		private ColliderType[] m_colliderTypeArray;

		/// <summary>
		/// Holds the colliders that are currently handed out, all under ColliderType.Default; the
		/// linked-list nodes let RemoveCollider unlink one in constant time.
		/// </summary>
		private PoolList<ColliderType, AttackCollider> m_publishList;

		private Stack<AttackCollider> m_stackCapsule;
		private Stack<AttackCollider> m_stackSphere;

		/// <summary>
		/// Pool sizes read once in Entry; AllocCollider returns null once a pool is empty, because
		/// the pools never grow.
		/// </summary>
		[SerializeField]private int SphereColliderCount  = 100;
		[SerializeField]private int CapsuleColliderCount = 100;

		private GameObject m_colliderRoot;


		/// <summary>
		/// The update subscription is made before the pools exist; this works only if the fixed
		/// update does not fire before Entry returns.
		/// </summary>
		public override void Entry(GameFrame gameFrame) {

			gameFrame.entryPoints.onFixedUpdate
				.Subscribe((dt) => _update(dt));

			{
				m_colliderRoot = new GameObject(kRootGameObjectName);
				m_colliderRoot.transform.parent = ((Component)gameFrame).transform;

				m_colliderTypeArray = (ColliderType[])System.Enum.GetValues(typeof(ColliderType));

				m_stackSphere    = new Stack<AttackCollider>(SphereColliderCount);
				m_stackCapsule   = new Stack<AttackCollider>(CapsuleColliderCount);

				m_publishList    = new PoolList<ColliderType, AttackCollider>(SphereColliderCount + CapsuleColliderCount);


				GameObject createObject = null;

				// The first pass builds one sphere from scratch and later passes clone it, so a
				// count of 100 gives one built object and 99 clones, all parented to the root.
				for( int i = 0 ; i < SphereColliderCount ; i++ ) {
					if( createObject == null ) {
						//生成
						createObject = createColliderSphere( m_colliderRoot );
						createObject.SetActive(false);
					
						m_stackSphere.Push(createObject.GetComponent<AttackCollider>());
					}
					else {
						//クローン生成
						GameObject cloneObject = Clone(createObject);
						m_stackSphere.Push(cloneObject.GetComponent<AttackCollider>());

						cloneObject.SetActive(false);

					}
				}

				// Reset so the capsule loop builds its own template and does not clone a sphere.
				createObject = null;

				for( int i = 0 ; i < CapsuleColliderCount ; i++ ) {
					if( createObject == null ) {
						//生成
						createObject = createColliderCapsule( m_colliderRoot );
						createObject.SetActive(false);
					
						m_stackCapsule.Push(createObject.GetComponent<AttackCollider>());
					}
					else {
						//クローン生成
						GameObject cloneObject = Clone(createObject);
						cloneObject.SetActive(false);

						m_stackCapsule.Push(cloneObject.GetComponent<AttackCollider>());
					}
				}

				// Deactivating the root keeps every pooled child inactive in the hierarchy,
				// whatever each child's own active flag is.
				m_colliderRoot.SetActive(false);
			}

			SetReady();
		}

		public override void Remove() {

		}

		/// <summary>
		/// Collects each published collider whose ColliderUpdate returns true and returns it to the
		/// pool.
		/// </summary>
		private void _update(float deltaTime) {
			//Update
			var list = m_publishList.List(ColliderType.Default);
			var node = list.First;

			while( node != null ) {
				AttackCollider ac = node.Value;
				// Advance before RemoveCollider unlinks the current node, or the walk would follow
				// a detached node.
				node = node.Next;

				if( ac.ColliderUpdate(deltaTime) ) {
					RemoveCollider(ac);
				}
			}
		}

		/// <summary>
		/// Returns null when the stack for the requested shape is empty or the shape is unknown, so
		/// callers must check the result.
		/// </summary>
		public AttackCollider AllocCollider( ActorCartridge.Actor actor, in ActPlaybackAttackCollider.ColliderParameter parameter ) {
			AttackCollider retCollider = null;
			DataTableActorType.ID actorType = actor.actorType;

			switch(parameter.shapeType) {
				case ActPlaybackAttackCollider.ShapeType.Sphere:
					retCollider = m_stackSphere.Count > 0 ? m_stackSphere.Pop() : null;

					if( retCollider == null ) {
						return null;
					}

					retCollider.sphereCollider.radius = parameter.radius;
					retCollider.sphereCollider.center = parameter.center;

					// The layer decides what the attack can hit; see setLayer.
					setLayer(parameter.attackLayer, actorType, retCollider.gameObject);

					break;

				case ActPlaybackAttackCollider.ShapeType.Capsule:
					retCollider = m_stackCapsule.Count > 0 ? m_stackCapsule.Pop() : null;

					if( retCollider == null ) {
						return null;
					}

					retCollider.capsuleCollider.radius = parameter.radius;
					retCollider.capsuleCollider.center = parameter.center;
					retCollider.capsuleCollider.height = parameter.capsuleHeight;
					// The enum value is cast straight to the collider's axis index, so its values
					// must match that index.
					retCollider.capsuleCollider.direction = (short)parameter.capsuleDirection;

					setLayer(parameter.attackLayer, actorType, retCollider.gameObject);

					break;
				
				default:
					return null;
			}

			LinkedListNode<AttackCollider> node = m_publishList.Alloc(ColliderType.Default, retCollider);

			// The ID comes from a wrapping counter, so IDs repeat after 65535 allocations.
			retCollider.InitializeWork( node, actor, in parameter, allocColliderID() );
			return retCollider;
		}

		/// <summary>
		/// Puts the collider back under the root in case a caller reparented it, for example to
		/// follow an actor.
		/// </summary>
		public void RemoveCollider( AttackCollider ac ) {

			if( ac.gameObject.transform.parent != m_colliderRoot.transform ) {
				ac.gameObject.transform.parent = m_colliderRoot.transform;
			}

			m_publishList.Remove( ColliderType.Default, ac.llnode );

			// The shape is read here, before ResetWork, because the reset may clear the parameter
			// that picks the stack.
			switch(ac.parameter.shapeType) {
				case ActPlaybackAttackCollider.ShapeType.Sphere:
					m_stackSphere.Push(ac);
					break;

				case ActPlaybackAttackCollider.ShapeType.Capsule:
					m_stackCapsule.Push(ac);
					break;
			}

			ac.ResetWork();
		}

		/// <summary>
		/// Same walk as _update, but returns every published collider without asking it.
		/// </summary>
		public void RemoveAllCollider() {

			var list = m_publishList.List(ColliderType.Default);
			var node = list.First;

			while( node != null ) {
				AttackCollider ac = node.Value;
				node = node.Next;
				RemoveCollider(ac);
			}
		}

		/// <summary>
		/// Returns only the colliders whose actor is the same reference as parentActor.
		/// </summary>
		public void RemoveColliderFromParenActor( ActorCartridge.Actor parentActor ) {
			var list = m_publishList.List(ColliderType.Default);
			var node = list.First;

			while( node != null ) {
				AttackCollider ac = node.Value;
				node = node.Next;

				if( ac.actor == parentActor ) {
					RemoveCollider(ac);
				}
			}
		}

		/// <summary>
		/// Keeps the original's name and parent, so each clone lands under the pool root.
		/// </summary>
		private static GameObject Clone(GameObject original) {
			GameObject gameObject = (GameObject)Object.Instantiate(original);

			gameObject.name = original.name;
			gameObject.transform.parent = original.transform.parent;

			return gameObject;
		}

		private static GameObject createColliderCapsule(GameObject parent) {

			GameObject ret = new GameObject(kGameCapsuleObjectName, typeof(AttackCollider), typeof(CapsuleCollider)){
				transform = { parent = parent.transform }
			};

			CapsuleCollider collider = ret.GetComponent<CapsuleCollider>();

			collider.isTrigger = true;

			ret.GetComponent<AttackCollider>().capsuleCollider = collider;

			return ret;
		}

		private static GameObject createColliderSphere(GameObject parent) {

			GameObject ret = new GameObject(kGameSphereObjectName, typeof(AttackCollider), typeof(SphereCollider)){
				transform = { parent = parent.transform }
			};

			SphereCollider collider = ret.GetComponent<SphereCollider>();

			collider.isTrigger = true;

			ret.GetComponent<AttackCollider>().sphereCollider = collider;

			return ret;
		}

		/// <summary>
		/// In Auto mode the layer follows the actor type; for any other actor type the layer stays
		/// as it was, which may be left over from the collider's last use. Each Force mode writes
		/// one fixed layer, so ForceToEnemyGimmick, for example, uses the PlayerAttack layer.
		/// </summary>
		private void setLayer(ActPlaybackAttackCollider.AttackLayer attackLayer, DataTableActorType.ID actorType, GameObject colliderGameObject){

			switch (attackLayer){
				case ActPlaybackAttackCollider.AttackLayer.Auto:
					if (actorType == DataTableActorType.ID.PLAYER)              colliderGameObject.layer = (int)AppLayerMask.LayerIndex.PlayerAttack;
					if (actorType == DataTableActorType.ID.BUDDY)               colliderGameObject.layer = (int)AppLayerMask.LayerIndex.BuddyAttack;
					if (actorType == DataTableActorType.ID.ENEMY)               colliderGameObject.layer = (int)AppLayerMask.LayerIndex.EnemyAttack;
					if (actorType == DataTableActorType.ID.GIMMICK_ATTACK)      colliderGameObject.layer = (int)AppLayerMask.LayerIndex.GimmickAttack;
					if (actorType == DataTableActorType.ID.GIMMICK_ATTACKWEAPON)colliderGameObject.layer = (int)AppLayerMask.LayerIndex.GimmickAttack;
					break;
				case ActPlaybackAttackCollider.AttackLayer.ForceToEnemyGimmick:
					colliderGameObject.layer = (int)AppLayerMask.LayerIndex.PlayerAttack;
					break;
				case ActPlaybackAttackCollider.AttackLayer.ForceToEnemy:
					colliderGameObject.layer = (int)AppLayerMask.LayerIndex.BuddyAttack;
					break;
				case ActPlaybackAttackCollider.AttackLayer.ForceToPlayerGimmick:
					colliderGameObject.layer = (int)AppLayerMask.LayerIndex.EnemyAttack;
					break;
				case ActPlaybackAttackCollider.AttackLayer.ForceToAll:
					colliderGameObject.layer = (int)AppLayerMask.LayerIndex.GimmickAttack;
					break;
				case ActPlaybackAttackCollider.AttackLayer.ForceToEnemyPlayer:
					colliderGameObject.layer = (int)AppLayerMask.LayerIndex.ForceToEnemyPlayer;
					break;
				case ActPlaybackAttackCollider.AttackLayer.ForceToPlayer:
					colliderGameObject.layer = (int)AppLayerMask.LayerIndex.ForceToPlayer;
					break;
			}
		}


		/// <summary>
		/// Increments first and then wraps: from 65534 the counter becomes 65535, which meets the
		/// limit, so it returns 0 and the sequence runs 1 to 65534, 0, 1 and so on.
		/// </summary>
		private int allocColliderID() {
			m_colliderIDCounter++;
			if( m_colliderIDCounter >= kIDCountMax ) {
				m_colliderIDCounter = 0;
			}

			return m_colliderIDCounter;
		}


	}
}
