/*
 * Plays an environment sound whose audible position depends on envType. ENV_ALWAYS and ENV_POINT
 * play from this object. ENV_AREA follows the nearest point of this object's BoxCollider, or the
 * player while inside the trigger. ENV_LINE follows the nearest point on a polyline through
 * objList. Each update measures the player's distance to that source, then starts the sound within
 * 50 units and stops it beyond. Two static flags gate every instance: nothing runs until
 * _isStaticUpdate is true, and _isStaticFinish stops any playing sound. A child object, created on
 * demand, carries the moving position that the sound controller follows.
 */
using System.Collections.Generic;
using Rensaren.GameFrame;
using UniRx;
using UnityEngine;
using App.Core;

namespace App
{
    /// <summary>
    /// 環境音を再生する為のコンポーネント
    /// 再生条件を満たしていない場合は再生を行わない
    /// </summary>
    [AddComponentMenu("App/Launcher/Cartridge/EnvironmentSE")]
    public class EnvironmentSE : LauncherCartridgeBase<EnvironmentSE>
    {
        [Header("環境音タイプ")]
        [SerializeField]
        public DataTableSEEnvType.ID   envType = DataTableSEEnvType.ID.NONE;

        [SerializeField,Header("環境音")]
        public DataTableSEEnv.ID       seEnvId = DataTableSEEnv.ID.NONE;

        /// <summary>
        /// The lookup reuses the same underlying integer, so an environment ID reaches only the
        /// sound table entry with that number.
        /// </summary>
        public DataTableSE.ID seId { get => (DataTableSE.ID)seEnvId; set => seEnvId = (DataTableSEEnv.ID)value; }

        [SerializeField,Header("線状判定用オブジェクト")]
        public List<UnityEngine.Transform> objList = new List<UnityEngine.Transform>();

        /// <summary>
        /// Static, so it is shared by every instance: until it is set true, _update returns at
        /// once.
        /// </summary>
        public static bool _isStaticUpdate = false;
        /// <summary>
        /// Also shared: once true, each instance stops its sound on its next update and skips all
        /// other work.
        /// </summary>
        public static bool _isStaticFinish = false;

        /// <summary>
        /// Distance threshold in world units: at 50 or less the sound starts, and beyond 50 it
        /// stops.
        /// </summary>
        readonly float ACTIVE_LENGTH = 50.0f;

        private bool _isActive;

        /// <summary>
        /// Set by _OnTriggerEnter and cleared by _OnTriggerExit. While true, an ENV_AREA sound sits
        /// at the player's position instead of at the collider's nearest point.
        /// </summary>
        private bool _inner;

        /// <summary>
        /// Child object named envSePosition that marks where ENV_AREA and ENV_LINE sounds are
        /// heard; the sound controller follows its transform.
        /// </summary>
        private GameObject _gameObject;

        /// <summary>
        /// Last measured distance to the sound source, shown in the inspector; it also drives the
        /// start/stop decision at the end of _update.
        /// </summary>
        [SerializeField, InspectorReadOnly]
        public float playerLength;

        /// <summary>
        /// Controller of the playing sound; SeStop sets it back to null.
        /// </summary>
        private CriAtomSourceController mController;

        //--------------------------------------------------------------------------------

        public override void Register()
        {
            // Hands the three callbacks to the base class. The first two are empty, so all work
            // happens in _update.
            base.Entry(
                firstTimeInitialize: _firstTimeInitialize,
                initialize          : _initialize,
                update              : _update
            );
        }

        void _firstTimeInitialize( Unit a )
        {}

        void _initialize( bool a )
        {}

        private void _update( float deltaTime )
        {
            if( !_isStaticUpdate ){ return; }
            if( _isStaticFinish )
            {
                if( _isActive )
                {
                    SeStop();
                }
                return;
            }

            // The player is fetched on every update, so the component keeps waiting until the
            // player exists.
            var player = CartridgeBase<WorldObjects>.Instance.player as ActorCartridge.Actor;

            // まだインスタンスが生成されていない時は処理しない
            if ( player == null ) return;

            var playerPos = player.unityRigidbody.position;

            float range;
            if( null != player )
            {
                // Starts from the straight-line distance to this object. The ENV_AREA and ENV_LINE
                // cases below overwrite it with the distance to their moving source.
                range = Vector3.Distance( playerPos, transform.position );
                playerLength = range;
            }

            // The child object must exist before the AREA and LINE cases move it.
            if( null == _gameObject )
            {
                CreateSEPlayObject();
            }

            switch( envType )
            {
                case DataTableSEEnvType.ID.ENV_ALWAYS:
                    // 常に再生
                    if( !_isActive ) SeStart();
                // Returns before the distance check, so an ENV_ALWAYS sound, once started, keeps
                // playing however far away the player goes.
                return;
                
                case DataTableSEEnvType.ID.ENV_AREA:
                    {
                        // 移動、回転、大きさをすべて制限してトリガー内で使うのを前提にしています
                        if( _inner )
                        {
                            // While inside the trigger the source sits on the player, so the
                            // distance computed next is 0 and the sound stays on.
                            _gameObject.transform.position = playerPos;
                        }
                        else
                        {
                            // コライダーのClosestPointを利用
                            Vector3 cubePos = CalculateCubeObject( playerPos, gameObject );
                            // If this object has no BoxCollider, the player's own position comes
                            // back, so the distance becomes 0 and the sound stays active.
                            _gameObject.transform.position = cubePos;
                        }

                        var targetLength = Vector3.Distance( playerPos, _gameObject.transform.position );
                        playerLength = targetLength;
                    }
                break;
                
                case DataTableSEEnvType.ID.ENV_LINE:
                    {
                        // 目標地点との最短距離
                        Vector3 linePos = CalculateLineObjectList( playerPos, objList );
                        // Example: with objList at (0,0,0) and (10,0,0) and the player at (4,0,3),
                        // the source moves to (4,0,0) and playerLength becomes 3.
                        _gameObject.transform.position = linePos;

                        var targetLength = Vector3.Distance( playerPos, linePos );
                        playerLength = targetLength;
                    }
                break;
                
                // ENV_POINT keeps the distance to this object measured above.
                case DataTableSEEnvType.ID.ENV_POINT:
                break;

                default:
                break;
            }

            // アクティブ
            if( _isActive )
            {
                // 遠くなら非アクティブ
                if( playerLength > ACTIVE_LENGTH )
                {
                    // At exactly 50 a playing sound continues; only a distance above 50 stops it,
                    // and a stopped sound restarts once the distance is back to 50 or less.
                    SeStop();
                }
            }
            // 非アクティブ
            else
            {
                // 近くならアクティブ
                if( playerLength <= ACTIVE_LENGTH )
                {
                    SeStart();
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Stops and releases the controller even when the object is destroyed mid-play;
            // objList is cleared and the child reference dropped afterwards.
            SeStop();

            objList.Clear();
            _gameObject = null;
        }

        private void CreateSEPlayObject()
        {
            // Guarded, so repeated calls create only one child.
            if( null == _gameObject )
            {
                _gameObject = new GameObject();
                _gameObject.name = "envSePosition";
                //SEオブジェクトに設定
                _gameObject.transform.parent = this.gameObject.transform;
                _gameObject.transform.position = this.gameObject.transform.position;
            }
        }

        private void SeStart()
        {
            // Returns early so a second call cannot start a second sound while one is flagged
            // active.
            if( _isActive )
            {
                return;
            }

            if( null == _gameObject )
            {
                CreateSEPlayObject();
            }

            // SE位置情報の保存
            switch( envType )
            {
                case DataTableSEEnvType.ID.ENV_ALWAYS:
                    // For ENV_ALWAYS, the sound table's is3D flag decides whether the sound is
                    // placed at this object or played without a position.
                    if( CartridgeBase<DataTable>.Instance.GetTable<DataTableSE>().Data( seId ).is3D == true )
                    {
                        mController = CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID( seId, transform.position );
                    }
                    else
                    {
                        mController = CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID( seId );
                    }
                    break;

                case DataTableSEEnvType.ID.ENV_POINT:
                    mController = CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID( seId, transform.position );
                    break;

                case DataTableSEEnvType.ID.ENV_AREA:
                    mController = CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID( seId, transform.position );
                    // AREA and LINE sounds start at this object and then follow the child object,
                    // which _update keeps moving to the nearest point.
                    if ( mController != null )
                    {
                        mController.RequestStartAutoFollow( _gameObject.transform );
                    }
                    break;

                case DataTableSEEnvType.ID.ENV_LINE:
                    mController = CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID( seId, transform.position );
                    if ( mController != null )
                    {
                        mController.RequestStartAutoFollow( _gameObject.transform );
                    }
                    break;

                default:
                    break;
            }

            // Set whatever the play call returned; only SeStop clears it.
            _isActive = true;
        }

        private void SeStop()
        {
            // Auto-follow ends before the stop and the reference is dropped, so a later SeStart
            // begins with a new controller.
            if( mController != null )
            {
                mController.RequestEndAutoFollow();
                mController.Stop();
                mController = null;
            }

            _isActive = false;
        }

        /// <summary>
        /// Not Unity's OnTriggerEnter message (different name, no collider parameter). It only
        /// flips _inner, which the ENV_AREA case reads in _update.
        /// </summary>
        public void _OnTriggerEnter()
        {
            _inner = true;
        }

        public void _OnTriggerExit()
        {
            _inner = false;

            // On exit, the source is left at the player's current position until the next update
            // moves it to the collider's nearest point.
            var player = CartridgeBase<WorldObjects>.Instance.player as ActorCartridge.Actor;
            if( null == player || null == _gameObject ) return;
            _gameObject.transform.position = player.unityRigidbody.position;
        }

        /// <summary>
        /// 各点を繋ぐ直線の最短から計算して最も近い座標を返す
        /// </summary>
        private static Vector3 CalculateLineObjectList(Vector3 target, List<Transform> objList)
        {
            // Each consecutive pair of points forms one segment, and the nearest point over all
            // segments wins. With fewer than two entries no segment is tested, so the player's own
            // position is returned and the distance is 0.
            float shortestLine = float.MaxValue;
            Vector3 nearPoint = target;
            Vector3 tmpPoint = Vector3.zero;

            for (int i = 0; i < objList.Count-1; i++)
            {
                // A null entry logs an error and skips both segments that touch it, instead of
                // throwing.
                if(objList[i] == null || objList[i + 1] == null)
                {
                    Debug.LogError("ENV_LINEの座標情報が存在していません");
                    continue;
                }

                var distanceToSegment = CalculateLineObject(target, objList[i].position, objList[i + 1].position, out tmpPoint);

                if (distanceToSegment < shortestLine)
                {
                    shortestLine = distanceToSegment;
                    nearPoint = tmpPoint;
                }
            }

            return nearPoint;
        }

        /// <summary>
        /// 内積を使って最短距離から座標を判定
        /// OpenSteer.Utilities のFindDistanceToSegmentから派生
        /// </summary>
        private static float CalculateLineObject( Vector3 target, Vector3 startPoint, Vector3 endPoint, out Vector3 nearPoint )
        {
            nearPoint = Vector3.zero;

            // v runs from start to end and w from start to target. A non-positive dot of v and w
            // puts the target behind the start; the reversed pair v2, w2 tests the same past the
            // end. Otherwise Project(w, v) gives the foot of the perpendicular. Example: start
            // (0,0,0), end (10,0,0), target (4,0,3): dot(v,w)=40 and dot(v2,w2)=60, both positive,
            // so nearPoint=(4,0,0) and the distance is 3.
            var v = endPoint - startPoint;
            var v2 = startPoint - endPoint;//開始位置と終了位置を逆にすると
            var w = target - startPoint;
            var w2 = target - endPoint;//こちらも逆にして、内積計算で
                                        //直線上(始点・終点)のどちらにいるかを判別（闇内積）


            //vがゼロならばstartPointに最も近い
            if ((v.sqrMagnitude == 0.0f))
            {
                // A zero-length segment would make the projection divide by zero, so the start
                // point is returned directly.
                nearPoint = startPoint;
                return w.magnitude;
            }
            //始点側にある
            if (Vector3.Dot(v, w) <= 0.0f)
            {
                nearPoint = startPoint;
                return w.magnitude;
            }
            //終点側にある
            else if(Vector3.Dot(v2, w2) <= 0.0f)
            {
                nearPoint = endPoint;
            }
            //線分上にある場合
            else
            {
                nearPoint = startPoint + Vector3.Project(w, v);
            }

            return Vector3.Magnitude(nearPoint - target);
        }

        /// <summary>
        /// コライダーから目標地点までの最近接の座標を取得する
        /// </summary>
        private static Vector3 CalculateCubeObject(Vector3 target, GameObject seObject)
        {
            // Only a BoxCollider on the given object is used; without one, the target itself is
            // returned.
            var boxCol = seObject.GetComponent<BoxCollider>();
            if (boxCol == null) return target;
            return boxCol.ClosestPoint(target);
        }
    }
}
