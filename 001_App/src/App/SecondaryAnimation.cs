using UnityEngine;

namespace App {
	/// <summary>
	/// モデルの服の差し替え用コンポーネント
	/// </summary>
	public abstract class SecondaryAnimation : MonoBehaviour {
		/// <summary>
		/// Starts true to match the meshes being active on load. The setter acts only on changes,
		/// so if a mesh starts inactive, setting isVisible to true will not show it.
		/// </summary>
		private bool m_isVisible = true;

		public enum EffectDamage {
			Default = 0,
			None = 1,
			Low = 2,
			High = 3,
		}
		public enum EffectDirt {
			Default = 0,
			None = 1,
			Low = 2,
			High = 3,
		}
		public enum EffectFacialExpression {
			Baffling = 0,
			Joy,
			Anger,
			Sorrow,
			Fun,
			Surprise,
			Serious,
			Weary,
			Disappointment,
			Fear,
		}
		public enum EffectSweat {
			Default = 0,
			None = 1,
			Sweat = 2,
			Wet = 3,
		}
		public enum EffectTear {
			Default = 0,
			None = 1,
			Low = 2,
			High = 3,
		}


		/// <summary>
		/// ダメージを受ける毎に変わるもの
		/// </summary>
		public virtual float hitPoint { get; set; }

		/// <summary>
		/// カメラ目線物
		/// </summary>
		public virtual Transform aimTarget { get; set; }

		/// <summary>
		/// カメラ目線物へのオフセット
		/// </summary>
		public virtual Vector3 aimTargetWorldOffset { get; set; }

		/// <summary>
		/// カメラ目線を開始するかどうか
		/// </summary>
		public virtual bool aimStart { get; set; }

		/// <summary>
		/// 描画のセットアップ時のリセット
		/// </summary>
		public void Initialize() {
			// Resets only hitPoint. The effect states and visibility are left as they were.
			hitPoint = 1f;
		}

		/// <summary>
		/// エフェクト状態　発汗
		/// </summary>
		public virtual EffectSweat effectSweat {
			// The base class stores nothing. Setters are ignored and getters return a fixed
			// default until a subclass overrides them.
			get { return EffectSweat.Default; }
			set { }
		}

		/// <summary>
		/// エフェクト状態　ダメージ
		/// </summary>
		public virtual EffectDamage effectDamage {
			get { return EffectDamage.Default; }
			set { }
		}

		/// <summary>
		/// エフェクト状態　汚れ
		/// </summary>
		public virtual EffectDirt effectDirt {
			get { return EffectDirt.Default; }
			set { }
		}

		/// <summary>
		/// エフェクト状態　表情
		/// </summary>
		public virtual EffectFacialExpression effectFacialExpression {
			// The base default expression is Fun, not the first enum value Baffling.
			get { return EffectFacialExpression.Fun; }
			set { }
		}

		/// <summary>
		/// エフェクト状態　涙
		/// </summary>
		public virtual EffectTear effectTear {
			get { return EffectTear.Default; }
			set { }
		}

		/// <summary>
		/// ２つの対象に対してすべてのエフェクト情報を渡す
		/// </summary>
		/// <param name="src">移し元</param>
		/// <param name="dst">移す先</param>
		public static void CopyDetails(SecondaryAnimation src, SecondaryAnimation dst) {
			// Copies sweat, damage and dirt only. Facial expression and tear are not carried over.
			// Both arguments must be non-null.
			dst.effectSweat = src.effectSweat;
			dst.effectDamage = src.effectDamage;
			dst.effectDirt = src.effectDirt;
		}

		/// <summary>
		/// ２つの対象に対して汗のエフェクトのみを渡す
		/// </summary>
		/// <param name="src">移し元</param>
		/// <param name="dst">移す先</param>
		public static void CopyDetailSweat(SecondaryAnimation src, SecondaryAnimation dst) {
			dst.effectSweat = src.effectSweat;
		}

		/// <summary>
		/// 体メッシュへのアクセス
		/// </summary>
		public virtual GameObject meshBody { get; set; }

		/// <summary>
		/// 肌メッシュへのアクセス
		/// </summary>
		public virtual GameObject meshSkin { get; set; }

		/// <summary>
		/// カスタムメッシュへのアクセス
		/// </summary>
		public virtual GameObject meshCstm { get; set; }

		/// <summary>
		/// 髪メッシュへのアクセス
		/// </summary>
		public virtual GameObject meshLing { get; set; }

		/// <summary>
		/// 顔メッシュへのアクセス
		/// </summary>
		public virtual GameObject meshFace { get; set; }

		/// <summary>
		/// 眼メッシュへのアクセス
		/// </summary>
		public virtual GameObject meshEyes { get; set; }

		/// <summary>
		/// 髪メッシュへのアクセス
		/// </summary>
		public virtual GameObject meshHair { get; set; }

		/// <summary>
		/// アクセサリメッシュへのアクセス
		/// </summary>
		public virtual GameObject meshAcce { get; set; }

		/// <summary>
		/// 装備品左手メッシュへのアクセス
		/// </summary>
		public virtual GameObject meshItemL { get; set; }

		/// <summary>
		/// 装備品右手メッシュへのアクセス
		/// </summary>
		public virtual GameObject meshItemR { get; set; }

		/// <summary>
		/// 装備品頭部メッシュへのアクセス
		/// </summary>
		public virtual GameObject meshItemH { get; set; }

		/// <summary>
		/// 隠すメッシュへのアクセス
		/// </summary>
		public virtual GameObject meshHide { get; set; }

		/// <summary>
		/// アクセサリに割り当たるマテリアル
		/// </summary>
		public virtual Material matAcce { get; set; }

		/// <summary>
		/// 左手装備品のマテリアル
		/// </summary>
		public virtual Material matItemL { get; set; }

		/// <summary>
		/// 右手装備品のマテリアル
		/// </summary>
		public virtual Material matItemR { get; set; }

		/// <summary>
		/// 頭部装備品のマテリアル
		/// </summary>
		public virtual Material matItemH { get; set; }

		/// <summary>
		/// カメラ目線変更後に行うイベント
		/// </summary>
		public System.Action<SecondaryAnimation> onPostAim {
			get; set;
		}

		/// <summary>
		/// 表示中かどうかを取得もしくはセットする
		/// </summary>
		public System.Boolean isVisible {
			get {
				return this.m_isVisible;
			}
			set {
				// This only toggles on a change, so repeated sets cost nothing. meshBody is not in
				// this list and is never hidden by this setter. Null mesh slots are skipped.
				if(this.m_isVisible != value) {
					if(this.meshSkin != null) { this.meshSkin.SetActive(value); }
					if(this.meshCstm != null) { this.meshCstm.SetActive(value); }
					if(this.meshLing != null) { this.meshLing.SetActive(value); }
					if(this.meshFace != null) { this.meshFace.SetActive(value); }
					if(this.meshEyes != null) { this.meshEyes.SetActive(value); }
					if(this.meshHair != null) { this.meshHair.SetActive(value); }
					if(this.meshAcce != null) { this.meshAcce.SetActive(value); }
					if(this.meshItemL != null) { this.meshItemL.SetActive(value); }
					if(this.meshItemR != null) { this.meshItemR.SetActive(value); }
					if(this.meshItemH != null) { this.meshItemH.SetActive(value); }
					if(this.meshHide != null) { this.meshHide.SetActive(value); }
					this.m_isVisible = value;
				}
			}
		}
	}
}
