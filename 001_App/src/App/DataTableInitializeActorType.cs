/*
 * Stores an actor type table as two parallel arrays, one of ID keys and one of DataPack records,
 * and in editor builds fills both from rows of strings. For each row the first column is hashed
 * into a key and rejected if already seen. The next 84 columns are converted by position into one
 * DataPack, so the loader's column order and the DataPack constructor's parameter order must stay
 * matched. The ID enum names known key values, and EnumCompare is passed to the base class as the
 * comparer type for those keys.
 */
namespace App {
	/// <inheritdoc />
	public class DataTableInitializeActorType : Rensaren.Tool.DataTable.BaseClass<DataTableInitializeActorType, DataTableInitializeActorType.DataPack, DataTableInitializeActorType.ID, DataTableInitializeActorType.EnumCompare> {
		/// <summary>
		/// Because of the Conditional attribute, calls to this method are left out at compile time
		/// wherever UNITY_EDITOR is not defined.
		/// </summary>
		[global::System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(global::System.Collections.Generic.List<global::System.Collections.Generic.List<string>> rows) {
			// Holds every key hashed so far in this call; it starts empty each time, so duplicates
			// are found only within the rows given to this call.
			global::System.Collections.Generic.HashSet<uint> hash = new global::System.Collections.Generic.HashSet<uint>();
			// Both arrays are replaced and sized to the row count before parsing starts. If a row
			// fails, the earlier slots hold parsed rows and every later slot keeps its default: ID
			// value 0 and a DataPack whose strings and arrays are null and whose numbers are zero.
			// An empty list gives two empty arrays.
			this.m_keys = new ID[rows.Count];
			this.m_datas = new DataPack[rows.Count];
			// One counter indexes both arrays, so the key at position i stays paired with the
			// record at position i; the third row, for example, fills slot 2 of each.
			int index = 0;
			uint NONE = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
			
			// Any conversion or index failure ends the loop. Rows already parsed stay in place
			// and the exception is passed on to the caller.
			try {
				// Rows are stored in the order the list gives them.
				foreach(global::System.Collections.Generic.List<string> element in rows) {
					// Column 0 holds the key text. A row needs at least 85 entries, for columns 0
					// to 84; a shorter row throws ArgumentOutOfRangeException at its first missing
					// column, and loading stops there.
					string keyString = element[0];
					uint key = Rensaren.Core.CRC32.ComputeWithCheck(keyString);
					// The hashed uint is cast straight to ID, so in an unchecked context a hash
					// above int.MaxValue becomes a negative ID; 4294967295, for example, is stored
					// as -1. The key is written before the duplicate check, so a duplicate leaves
					// its key in the array while its data slot stays default.
					this.m_keys[index] = (ID)key;
					// Duplicate hashes, either from the same string or from a collision, raise an
					// argument error. The surrounding catch passes that error on and stops parsing.
					Rensaren.Core.ExceptionCheck.Argument(hash.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
					
					// Columns 1, 2, 54 and 55 are hashed to int rather than parsed. Columns 23 to
					// 26 become a four-float array, and columns 34 to 39 and 41 to 46 become
					// six-float arrays. Convert.ToBoolean accepts only "True" or "False" in any
					// letter case and throws FormatException on "1". Convert.ToSingle parses with
					// the current culture, so "0.5" can fail under a comma-decimal culture. A null
					// cell gives 0 or false rather than an error.
					DataPack value = new DataPack(
						Rensaren.Core.CRC32.ComputeIntWithCheck(element[1]),
						Rensaren.Core.CRC32.ComputeIntWithCheck(element[2]),
						global::System.Convert.ToSingle(element[3]),
						global::System.Convert.ToInt32(element[4]),
						element[5],
						element[6],
						element[7],
						global::System.Convert.ToBoolean(element[8]),
						global::System.Convert.ToBoolean(element[9]),
						element[10],
						element[11],
						element[12],
						global::System.Convert.ToBoolean(element[13]),
						global::System.Convert.ToSingle(element[14]),
						global::System.Convert.ToSingle(element[15]),
						global::System.Convert.ToBoolean(element[16]),
						global::System.Convert.ToBoolean(element[17]),
						element[18],
						global::System.Convert.ToBoolean(element[19]),
						element[20],
						element[21],
						element[22],
						new global::System.Single[] {
							global::System.Convert.ToSingle(element[23]),
							global::System.Convert.ToSingle(element[24]),
							global::System.Convert.ToSingle(element[25]),
							global::System.Convert.ToSingle(element[26])
						},
						element[27],
						global::System.Convert.ToSingle(element[28]),
						global::System.Convert.ToSingle(element[29]),
						element[30],
						global::System.Convert.ToSingle(element[31]),
						global::System.Convert.ToSingle(element[32]),
						element[33],
						new global::System.Single[] {
							global::System.Convert.ToSingle(element[34]),
							global::System.Convert.ToSingle(element[35]),
							global::System.Convert.ToSingle(element[36]),
							global::System.Convert.ToSingle(element[37]),
							global::System.Convert.ToSingle(element[38]),
							global::System.Convert.ToSingle(element[39])
						},
						element[40],
						new global::System.Single[] {
							global::System.Convert.ToSingle(element[41]),
							global::System.Convert.ToSingle(element[42]),
							global::System.Convert.ToSingle(element[43]),
							global::System.Convert.ToSingle(element[44]),
							global::System.Convert.ToSingle(element[45]),
							global::System.Convert.ToSingle(element[46])
						},
						global::System.Convert.ToBoolean(element[47]),
						global::System.Convert.ToSingle(element[48]),
						global::System.Convert.ToSingle(element[49]),
						global::System.Convert.ToSingle(element[50]),
						global::System.Convert.ToSingle(element[51]),
						global::System.Convert.ToSingle(element[52]),
						global::System.Convert.ToSingle(element[53]),
						Rensaren.Core.CRC32.ComputeIntWithCheck(element[54]),
						Rensaren.Core.CRC32.ComputeIntWithCheck(element[55]),
						global::System.Convert.ToSingle(element[56]),
						global::System.Convert.ToSingle(element[57]),
						global::System.Convert.ToSingle(element[58]),
						global::System.Convert.ToSingle(element[59]),
						element[60],
						element[61],
						element[62],
						element[63],
						global::System.Convert.ToInt32(element[64]),
						global::System.Convert.ToBoolean(element[65]),
						global::System.Convert.ToBoolean(element[66]),
						global::System.Convert.ToBoolean(element[67]),
						global::System.Convert.ToBoolean(element[68]),
						global::System.Convert.ToBoolean(element[69]),
						global::System.Convert.ToBoolean(element[70]),
						global::System.Convert.ToBoolean(element[71]),
						global::System.Convert.ToBoolean(element[72]),
						element[73],
						element[74],
						global::System.Convert.ToBoolean(element[75]),
						global::System.Convert.ToBoolean(element[76]),
						global::System.Convert.ToBoolean(element[77]),
						global::System.Convert.ToBoolean(element[78]),
						global::System.Convert.ToBoolean(element[79]),
						global::System.Convert.ToBoolean(element[80]),
						global::System.Convert.ToBoolean(element[81]),
						global::System.Convert.ToBoolean(element[82]),
						global::System.Convert.ToBoolean(element[83]),
						global::System.Convert.ToBoolean(element[84])
					);
					// The record is stored only after the whole row has converted, so a row that
					// fails leaves its data slot at default even though its key slot may already
					// be set.
					this.m_datas[index] = value;
					// Advanced only after both slots of the pair are filled, so after a failure it
					// equals the number of rows that loaded completely.
					++index;
				}
			} catch(global::System.Exception) {
				//不正ファイルが処理されていたときに失敗する
				throw;
			}
		}

		/// <summary>
		/// データベース：初期化用アクターの種別
		/// </summary>
		[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
		[global::System.Serializable]
		public struct DataPack {
			/// <summary>
			/// アクター種別
			/// </summary>
			public int actorType;

			/// <summary>
			/// ワールドオブジェクト
			/// </summary>
			public int worldObject;

			/// <summary>
			/// モデルの拡大縮小
			/// </summary>
			public float scale;

			/// <summary>
			/// 戦闘の重み
			/// </summary>
			public int battleWeight;

			/// <summary>
			/// アクションのツリー
			/// </summary>
			public string PlayBack;

			/// <summary>
			/// アクションの選考
			/// </summary>
			public string Brain;

			/// <summary>
			/// クエストレイアウト用アクターのパラメータ
			/// </summary>
			public string layoutParameterClassName;

			/// <summary>
			/// アクターのコントローラ
			/// </summary>
			public bool Controller;

			/// <summary>
			/// パラメータ
			/// </summary>
			public bool Parameter;

			/// <summary>
			/// コントローラの効果
			/// </summary>
			public string Effect;

			/// <summary>
			/// 初期化や終了処理
			/// </summary>
			public string Setup;

			/// <summary>
			/// ダメージ表示に使用するノード名
			/// </summary>
			public string mainRedererNode;

			/// <summary>
			/// 剛体
			/// </summary>
			public bool Rigidbody;

			/// <summary>
			/// 空気抵抗
			/// </summary>
			public float drag;

			/// <summary>
			/// 回転軸の空気抵抗
			/// </summary>
			public float angularDrag;

			/// <summary>
			/// ボーン補正
			/// </summary>
			public bool BoneCollection;

			/// <summary>
			/// 標準のX座標書き換え用ナビメッシュエージェント
			/// </summary>
			public bool NavMeshAgent;

			/// <summary>
			/// 標準のX座標書き換え用ナビメッシュエージェント
			/// </summary>
			public string NavMeshAgentType;

			/// <summary>
			/// アニメーターの更新モード
			/// </summary>
			public bool animatorUpdateMode;

			/// <summary>
			/// 差し替えるサブノード
			/// </summary>
			public string sub_animatorNode;

			/// <summary>
			/// レイヤー
			/// </summary>
			public string colliderLayerType;

			/// <summary>
			/// ダメージコライダー
			/// </summary>
			public string damageColliderType;

			/// <summary>
			/// @brief  ダメージコライダー引数
			/// @note   モデルに対して後から追加する為半径は0〜 -1.0には自動でモデルの幅を取りにいくので注意する
			/// </summary>
			public float[] damageColliderArg;

			/// <summary>
			/// ダメージコライダー２個目
			/// </summary>
			public string damageCollider2NodeName;

			/// <summary>
			/// ダメージコライダー２個目の大きさ
			/// </summary>
			public float damageCollider2Radius;

			/// <summary>
			/// ダメージコライダー２個目のオフセット
			/// </summary>
			public float damageCollider2YOffset;

			/// <summary>
			/// ダメージコライダー３個目
			/// </summary>
			public string damageCollider3NodeName;

			/// <summary>
			/// ダメージコライダー３個目の大きさ
			/// </summary>
			public float damageCollider3Radius;

			/// <summary>
			/// ダメージコライダー３個目のオフセット
			/// </summary>
			public float damageCollider3YOffset;

			/// <summary>
			/// 物理コライダー
			/// </summary>
			public string physicsColliderType;

			/// <summary>
			/// @brief  物理コライダー引数
			/// @note   モデルに対して後から追加する為半径は0〜 -1.0には自動でモデルの幅を取りにいくので注意する
			/// </summary>
			public float[] physicsColliderArg;

			/// <summary>
			/// イベントコライダー
			/// </summary>
			public string eventColliderType;

			/// <summary>
			/// @brief  イベントコライダー引数
			/// @note   モデルに対して後から追加する為半径は0〜 -1.0には自動でモデルの幅を取りにいくので注意する
			/// </summary>
			public float[] eventColliderArg;

			/// <summary>
			/// プッシングコライダー
			/// </summary>
			public bool pushingCollider;

			/// <summary>
			/// 重さ
			/// </summary>
			public float bi_mass;

			/// <summary>
			/// 体型別高さ
			/// </summary>
			public float bi_height;

			/// <summary>
			/// 横幅
			/// </summary>
			public float bi_radius;

			/// <summary>
			/// 随行者Ａの高さ
			/// </summary>
			public float bi_buddyAActionYOffset;

			/// <summary>
			/// 随行者Ｃの高さ
			/// </summary>
			public float bi_buddyCActionYOffset;

			/// <summary>
			/// 随行者Ｃガード時の高さ
			/// </summary>
			public float bi_buddyCActionGuidYOffset;

			/// <summary>
			/// ロックマーカー
			/// </summary>
			public int lockMarkNode;

			/// <summary>
			/// 気絶エフェクト
			/// </summary>
			public int stunEffectNode;

			/// <summary>
			/// 状態異常エフェクトの大きさ
			/// </summary>
			public float conditionEffectScale;

			/// <summary>
			/// 状態異常エフェクトのY座標補正
			/// </summary>
			public float conditionEffectYOffset;

			/// <summary>
			/// 重力補正
			/// </summary>
			public float mulGravity;

			/// <summary>
			/// 段差乗り上げ許容範囲
			/// -1.0f で制限なしです
			/// </summary>
			public float stepUpHight;

			/// <summary>
			/// 主人公の防御タイプ
			/// </summary>
			public string dpDeffenceType;

			/// <summary>
			/// 敵の体のぶれ防御設定
			/// </summary>
			public string pDeffenceBodyType;

			/// <summary>
			/// ノックバックしないよ
			/// </summary>
			public string pDeffenceKnockBack;

			/// <summary>
			/// ヒットアクションしないよ
			/// </summary>
			public string pDeffenceHitType;

			/// <summary>
			/// ロックオン優先度
			/// </summary>
			public int lockonPriotrity;

			/// <summary>
			/// 特殊 キャラクター操作がおかしい
			/// </summary>
			public bool specCharacterControll;

			/// <summary>
			/// 特殊 acter_actPlayback_veloが使用できない
			/// </summary>
			public bool specVelocityManager;

			/// <summary>
			/// 特殊 クエストアクションの加速度が使用できでき無い
			/// </summary>
			public bool specActPlaybackVelocity;

			/// <summary>
			/// 特殊 重力が上手く適用できない
			/// </summary>
			public bool specUnityGravity;

			/// <summary>
			/// 特殊 IsTriggerが　？？？
			/// </summary>
			public bool specUnityIsTrigger;

			/// <summary>
			/// 特殊 IsKinematicが違う
			/// </summary>
			public bool specUnityIsKinematic;

			/// <summary>
			/// 特殊 AnimationParameterが使えない？
			/// </summary>
			public bool specNoUseAnimparameter;

			/// <summary>
			/// 特殊 Rootにアニメーションで回転が入った時に無理やり殺してる
			/// </summary>
			public bool specRootRotationAnimation;

			/// <summary>
			/// 特殊Rigidbody.Freeze Rotation
			/// </summary>
			public string specFreezeRotation;

			/// <summary>
			/// 特殊Rigidbody.Freeze Position
			/// </summary>
			public string specFreezePosition;

			/// <summary>
			/// 運ばれる奴
			/// </summary>
			public bool specAppCarry;

			/// <summary>
			/// 掴まれる奴
			/// </summary>
			public bool specAppGrab;

			/// <summary>
			/// 引っきつけの対象になる奴
			/// </summary>
			public bool specAppAttract;

			/// <summary>
			/// 持ち上げ攻撃される奴
			/// </summary>
			public bool specAppLift;

			/// <summary>
			/// 掴んで投げる事が出来る奴
			/// </summary>
			public bool specAppEnemyThrow;

			/// <summary>
			/// ロックオンの対象になる奴
			/// </summary>
			public bool specAppLockOn;

			/// <summary>
			/// 落ちている時にクランプしない奴
			/// </summary>
			public bool specNoFallShift;

			/// <summary>
			/// トラップで引っかかる奴
			/// </summary>
			public bool specAppAttractDecoy;

			/// <summary>
			/// SA拡張モーション追加が必要なやつ
			/// </summary>
			public bool specSAAddMotion;

			/// <summary>
			/// 気絶時に追加ダメージを受けてほしい
			/// </summary>
			public bool specStunDamageBuff;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public DataPack(
				int _actorType,
				int _worldObject,
				float _scale,
				int _battleWeight,
				string _PlayBack,
				string _Brain,
				string _layoutParameterClassName,
				bool _Controller,
				bool _Parameter,
				string _Effect,
				string _Setup,
				string _mainRedererNode,
				bool _Rigidbody,
				float _drag,
				float _angularDrag,
				bool _BoneCollection,
				bool _NavMeshAgent,
				string _NavMeshAgentType,
				bool _animatorUpdateMode,
				string _sub_animatorNode,
				string _colliderLayerType,
				string _damageColliderType,
				float[] _damageColliderArg,
				string _damageCollider2NodeName,
				float _damageCollider2Radius,
				float _damageCollider2YOffset,
				string _damageCollider3NodeName,
				float _damageCollider3Radius,
				float _damageCollider3YOffset,
				string _physicsColliderType,
				float[] _physicsColliderArg,
				string _eventColliderType,
				float[] _eventColliderArg,
				bool _pushingCollider,
				float _bi_mass,
				float _bi_height,
				float _bi_radius,
				float _bi_buddyAActionYOffset,
				float _bi_buddyCActionYOffset,
				float _bi_buddyCActionGuidYOffset,
				int _lockMarkNode,
				int _stunEffectNode,
				float _conditionEffectScale,
				float _conditionEffectYOffset,
				float _mulGravity,
				float _stepUpHight,
				string _dpDeffenceType,
				string _pDeffenceBodyType,
				string _pDeffenceKnockBack,
				string _pDeffenceHitType,
				int _lockonPriotrity,
				bool _specCharacterControll,
				bool _specVelocityManager,
				bool _specActPlaybackVelocity,
				bool _specUnityGravity,
				bool _specUnityIsTrigger,
				bool _specUnityIsKinematic,
				bool _specNoUseAnimparameter,
				bool _specRootRotationAnimation,
				string _specFreezeRotation,
				string _specFreezePosition,
				bool _specAppCarry,
				bool _specAppGrab,
				bool _specAppAttract,
				bool _specAppLift,
				bool _specAppEnemyThrow,
				bool _specAppLockOn,
				bool _specNoFallShift,
				bool _specAppAttractDecoy,
				bool _specSAAddMotion,
				bool _specStunDamageBuff
			) {
				// Comes from column 1, hashed to int. Each following assignment takes the next
				// column in order, so a new field needs a parameter here and a loader column at
				// the same position.
				this.actorType = _actorType;
				// Column 2, also hashed to int rather than parsed as a number.
				this.worldObject = _worldObject;
				// Column 3, read with Convert.ToSingle.
				this.scale = _scale;
				// Column 4, read with Convert.ToInt32, so a cell such as "1.5" throws
				// FormatException instead of being rounded.
				this.battleWeight = _battleWeight;
				// Columns 5 to 7 are kept as raw text without checks; an empty cell stays an empty
				// string.
				this.PlayBack = _PlayBack;
				this.Brain = _Brain;
				this.layoutParameterClassName = _layoutParameterClassName;
				// Columns 8 and 9 are flags read with Convert.ToBoolean.
				this.Controller = _Controller;
				this.Parameter = _Parameter;
				// Columns 10 to 12 are kept as text.
				this.Effect = _Effect;
				this.Setup = _Setup;
				this.mainRedererNode = _mainRedererNode;
				// Column 13 is a flag; columns 14 and 15, which follow, are floats.
				this.Rigidbody = _Rigidbody;
				this.drag = _drag;
				this.angularDrag = _angularDrag;
				// Columns 16 and 17 are flags, and column 18 is text.
				this.BoneCollection = _BoneCollection;
				this.NavMeshAgent = _NavMeshAgent;
				this.NavMeshAgentType = _NavMeshAgentType;
				// Column 19 is read with Convert.ToBoolean, so this field holds only true or
				// false.
				this.animatorUpdateMode = _animatorUpdateMode;
				// Columns 20 to 22 are kept as text.
				this.sub_animatorNode = _sub_animatorNode;
				this.colliderLayerType = _colliderLayerType;
				this.damageColliderType = _damageColliderType;
				// Holds the four-float array built from columns 23 to 26. The reference is stored
				// without copying, so a later change to the array shows through this field.
				this.damageColliderArg = _damageColliderArg;
				// Columns 27 to 29 give the second collider's node name, radius and Y offset, and
				// columns 30 to 32 give the same three values for the third.
				this.damageCollider2NodeName = _damageCollider2NodeName;
				this.damageCollider2Radius = _damageCollider2Radius;
				this.damageCollider2YOffset = _damageCollider2YOffset;
				this.damageCollider3NodeName = _damageCollider3NodeName;
				this.damageCollider3Radius = _damageCollider3Radius;
				this.damageCollider3YOffset = _damageCollider3YOffset;
				// Column 33 is text.
				this.physicsColliderType = _physicsColliderType;
				// Holds the six-float array built from columns 34 to 39, stored by reference like
				// the damage collider array.
				this.physicsColliderArg = _physicsColliderArg;
				// Column 40 is text, and column 41 starts the six-float array that the next field
				// receives.
				this.eventColliderType = _eventColliderType;
				// Holds the six-float array built from columns 41 to 46.
				this.eventColliderArg = _eventColliderArg;
				// Column 47 is a flag.
				this.pushingCollider = _pushingCollider;
				// Columns 48 to 53 are floats.
				this.bi_mass = _bi_mass;
				this.bi_height = _bi_height;
				this.bi_radius = _bi_radius;
				this.bi_buddyAActionYOffset = _bi_buddyAActionYOffset;
				this.bi_buddyCActionYOffset = _bi_buddyCActionYOffset;
				this.bi_buddyCActionGuidYOffset = _bi_buddyCActionGuidYOffset;
				// Columns 54 and 55 are hashed to int like actorType, so these fields hold hash
				// values, not numbers written in the table.
				this.lockMarkNode = _lockMarkNode;
				this.stunEffectNode = _stunEffectNode;
				// Columns 56 to 59 are floats.
				this.conditionEffectScale = _conditionEffectScale;
				this.conditionEffectYOffset = _conditionEffectYOffset;
				this.mulGravity = _mulGravity;
				// Loaded without range checks, so a cell of -1 reaches this field as -1.0f.
				this.stepUpHight = _stepUpHight;
				// Columns 60 to 63 are kept as text.
				this.dpDeffenceType = _dpDeffenceType;
				this.pDeffenceBodyType = _pDeffenceBodyType;
				this.pDeffenceKnockBack = _pDeffenceKnockBack;
				this.pDeffenceHitType = _pDeffenceHitType;
				// Column 64 is read with Convert.ToInt32.
				this.lockonPriotrity = _lockonPriotrity;
				// Columns 65 to 72 are flags.
				this.specCharacterControll = _specCharacterControll;
				this.specVelocityManager = _specVelocityManager;
				this.specActPlaybackVelocity = _specActPlaybackVelocity;
				this.specUnityGravity = _specUnityGravity;
				this.specUnityIsTrigger = _specUnityIsTrigger;
				this.specUnityIsKinematic = _specUnityIsKinematic;
				this.specNoUseAnimparameter = _specNoUseAnimparameter;
				this.specRootRotationAnimation = _specRootRotationAnimation;
				// Columns 73 and 74 are kept as text.
				this.specFreezeRotation = _specFreezeRotation;
				this.specFreezePosition = _specFreezePosition;
				// Columns 75 to 84 are flags; column 84 is the last column the loader reads.
				this.specAppCarry = _specAppCarry;
				this.specAppGrab = _specAppGrab;
				this.specAppAttract = _specAppAttract;
				this.specAppLift = _specAppLift;
				this.specAppEnemyThrow = _specAppEnemyThrow;
				this.specAppLockOn = _specAppLockOn;
				this.specNoFallShift = _specNoFallShift;
				this.specAppAttractDecoy = _specAppAttractDecoy;
				this.specSAAddMotion = _specSAAddMotion;
				this.specStunDamageBuff = _specStunDamageBuff;
			}
		}

		/// <summary>
		/// Compares ID keys by their underlying int and uses that int as the hash code.
		/// </summary>
		public class EnumCompare : global::System.Collections.Generic.IEqualityComparer<ID> {
			public global::System.Boolean Equals(ID x, ID y) {
				// Two IDs are equal only when their int values match, so unnamed values cast from
				// other hashes compare the same way as named members.
				return x == y;
			}

			public global::System.Int32 GetHashCode(ID obj) {
				// ID is int-backed, so the cast is exact and distinct IDs always give distinct
				// hash codes.
				return (global::System.Int32) obj;
			}
		}

		/// <summary>
		/// Member values are signed int forms of key hashes. The loader casts every hashed key to
		/// ID, so a row matches a named member only when its hash equals that member's value; any
		/// other key still loads as an unnamed ID value.
		/// </summary>
		public enum ID {
			NONE = 1225125243,
			Player = -1615495341,
			BuddyA = -958605974,
			BuddyB = 1607828688,
			BuddyC = 684897350,
			PlayerSpawn = 678186780,
			GimmickEnemyArrow = 501785586,
			GimmickBuddyRocketPunch = 899290482,
			GimmickBuddyKunai = 776227723,
			GimmickBuddyKoma = -978317481,
			GimmickBuddyIcePillar = -2067551464,
			GimmickBuddyTornado = 1686618622,
			GimmickBuddyLightning = -19544319,
			GimmickEnemyDrill = 1681127996,
			GimmickEnemyFireBall = 1157267969,
			GimmickEnemySpear = 1514259311,
			GimmickEnemy005FireBallSin = -726667839,
			GimmickEnemy006SpikeSin = 1432143549,
			GimmickEnemy007TornadoSin = -569759682,
			GimmickEnemy008Shuriken = 475053065,
			GimmickEnemy009PoisonJar = -1367968520,
			GimmickEnemy010Lightning = -517597413,
			GimmickDefault = 621185682,
			GimmickBuddyBom = 177185392,
			GimmickBuddyTimeBom = -1331763729,
			GimmickBuddyDecoy = 2011243900,
			GimmickBuddyMine = -938034205,
			GimmickBuddySpike = -1088629282,
			GimmickBuddyShiled = -1395236084,
			GimmickBuddyRecoveryJar = 965306932,
			GimmickBullet = -297742513,
			GimmickBulletRock = 2033454576,
			GimmickBulletBrock = -1225327904,
			GimmickBulletFirePot = -4628865,
			GimmickPillar000 = 436522320,
			GimmickWall = -1276384023,
			GimmickSwitchLever = 2085547811,
			GimmickSwitchHit = -229915846,
			GimmickSwitchPanel000 = -802889343,
			GimmickSwitchPanel010 = -918564672,
			GimmickAnchor = 855830087,
			GimmickGate = 406166411,
			GimmickGateRock = -315086761,
			GimmickItemBox = -2104355847,
			GimmickKagaribi = -1711314932,
			GimmickFloorMove = 1871229228,
			GimmickFloorMoveRock = -1756037449,
			GimmickFloorMoveWood = -1669309416,
			GimmickFloorMoveElevator = 733269057,
			GimmickGenerator = -2112559522,
			GimmickBuddyRock = -1762143278,
			GimmickBuddyIronBall = 234472301,
			GimmickBorder = -1817799603,
			GimmickMessage = 1894103602,
			GimmickMarker = -694362172,
			GimmickCheckPoint = 308244456,
			GimmickTrapBall = -245702417,
			GimmickTrapBlade = -302702891,
			GimmickTrapBladeRotor = 1093584648,
			GimmickTrapBladeRotorChained = -1676424954,
			GimmickTrapPendulamLog = -728699824,
			GimmickTrapPendulamAxe = 935697081,
			GimmickTrapSpear = 1394053534,
			GimmickTrapStaractite = 612833667,
			GimmickTrapSpikedLog = 1063750263,
			GimmickTrapDamageArea = -602889594,
			GimmickTrapFirePillar = 1247047776,
			GimmickTrapFirePillarShort = -574142060,
			EnemyZombieSword = -1315090801,
			EnemyZombieBow = 1198750239,
			EnemyZombieSpear = -1259993309,
			EnemyOniQuadrupedal = -769207886,
			EnemySpiritBlue = 1671254626,
			EnemySpiritYellow = -105748261,
			EnemySpiritRed = 855700373,
			EnemyOniSword = -1360609947,
			EnemyOniBow = -429598786,
			EnemyOniSpear = -1415711543,
			EnemyKarakuriSword = 820564017,
			EnemyKarakuriBow = -1363991889,
			EnemyKarakuriSpear = 898865565,
			EnemyChiefFujin = -1020137233,
			EnemyChiefRaijin = 451648372,
			EnemyChieKarasuTengu = -713895837,
			EnemySlimeNormal = 811577171,
			EnemySlimeFire = 805045477,
			EnemySlimeThunder = 929847576,
			EnemyChieSlimeNormal = 209239690,
			EnemyChieSlimeFire = 1851229718,
			EnemyChieSlimeThunder = -933292935,
			EnemyChiefSpear = -1955886763,
			EnemyChiefBowGun = -1071018036,
			EnemyChiefMartialArts = -1810372066,
			EnemyBossKenshin = -1276758909,
			EnemyBossShingen = -319574377,
			EnemyBossNobunaga = 1914526513,
			EnemyBossLastBody = 1305880966,
			EnemyBossLastEye = 99761659,
			EnemyBossLastHead = 831378600,
			/// <summary>
			/// The loader does not check keys against this list, so a new table row loads without a
			/// new member; a member is needed only for code to refer to that row by name.
			/// </summary>
			Item = -1087796704,
		}
	}
}
