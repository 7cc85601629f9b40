/*
 * Finds actors inside a fan-shaped search volume that opens from position around forward with a
 * total angle of fov degrees. The volume is limited to a vertical band from minHeight to
 * maxHeight, measured from position.y, and to squared distances strictly between near² and range².
 * Each public search first turns fov and forward into two side-plane normals. It then passes each
 * candidate that survives its filters to InnerSearchTarget or InnerSearchTargetLockOn, which
 * return the squared distance on a hit and float.MaxValue on a miss. The searches differ in how
 * they choose among hits: nearest, lock-on priority with a facing tiebreak, decoy preference, or
 * the first hits in list order copied into an array.
 */
using App.ActorCartridge;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App.Core
{
    /// <summary>
    /// 扇型のターゲット検索範囲
    /// </summary>
    public struct SearchRange
    {
        //常にデコイを優先するアクターID
        private const DataTableActor.ID kPrioritizeActorID = DataTableActor.ID.GIMMICK_CHAR_041;

        /// <summary>
        /// 開始位置
        /// </summary>
        public Vector3 position;

        /// <summary>
        /// 後方ベクトル
        /// </summary>
        public Vector3 forward;

        /// <summary>
        /// 高さ下限
        /// </summary>
        public float minHeight;

        /// <summary>
        /// 高さ上限
        /// </summary>
        public float maxHeight;

        /// <summary>
        /// 半角
        /// </summary>
        public float fov;

        /// <summary>
        /// 閾値
        /// </summary>
        public float range;

        /// <summary>
        /// 最小距離
        /// </summary>
        public float near;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="position">始点</param>
        /// <param name="forward">ベクトル</param>
        /// <param name="fov">半角</param>
        /// <param name="minHeight">下限</param>
        /// <param name="maxHeight">上限</param>
        /// <param name="range">距離</param>
        /// <param name="near">最小距離</param>
        public SearchRange(Vector3 position, Vector3 forward, float fov, float minHeight, float maxHeight, float range, float near = 0.0f)
        {
            // Heights are offsets from position.y, not world heights. The polar constructor feeds
            // R·tan(angle) in here: R=10 with -30° and 45° gives about -5.77 and 10, a flat slab
            // rather than a cone. Range and near are squared where they are used. With near at its
            // default 0, a hit still needs a squared distance strictly above 0, so an actor
            // exactly at position never matches.
            this.minHeight = minHeight;
            this.maxHeight = maxHeight;
            this.fov = fov;
            this.forward = forward;
            this.position = position;
            this.range = range;
            this.near = near;
        }

        /// <summary>
        /// 上下を角度で決めるコンストラクタ：上下の限界は距離 assessPolarR での高さにする
        /// </summary>
        /// <param name="position">始点</param>
        /// <param name="forward">ベクトル</param>
        /// <param name="fov">半角</param>
        /// <param name="assessPolarPhiMin">下の角度（度）</param>
        /// <param name="assessPolarPhiMax">上の角度（度）</param>
        /// <param name="assessPolarR">距離</param>
        /// <param name="minimumSearchLengthIgnore">これより近いものは探さない</param>
        public SearchRange(Vector3 position, Vector3 forward, float fov, float assessPolarPhiMin, float assessPolarPhiMax, float assessPolarR, float minimumSearchLengthIgnore, bool polar = true)
            : this(position, forward, fov,
                  assessPolarR * Mathf.Tan(assessPolarPhiMin * Mathf.Deg2Rad),
                  assessPolarR * Mathf.Tan(assessPolarPhiMax * Mathf.Deg2Rad),
                  assessPolarR, minimumSearchLengthIgnore)
        {
        }

        /// <summary>
        /// ターゲットの検索実行
        /// </summary>
        /// <param name="targetActorList">検索対象一覧</param>
        /// <param name="mulRadius">当たり判定拡大率</param>
        /// <param name="ignoreCheckFunc">無視するアクターのチェック関数</param>
        /// <param name="mineActor">特定の判定を行うための一時対応（IFF追加要コールチェーン修正）</param>
        /// <returns>ターゲット</returns>
        public Actor SearchTarget(LinkedList<Actor> targetActorList, float mulRadius = 1.0f, Func<Actor, Actor, bool> ignoreCheckFunc = null, Actor mineActor = null)
        {
            // A null list yields no target.
            if (targetActorList == null) { return null; }
            // rangeSqr starts as the full squared range and shrinks to each accepted hit's squared
            // distance, so it serves both as the limit given to InnerSearchTarget and as the best
            // distance so far.
            float rangeSqr = this.range * this.range;

            Actor resultTargetActor = null;

            // 平面ベクトル計算
            this.CalculateFanPlaneVector(out var plane_right_normal, out var plane_left_normal);

            foreach (var target_actor in targetActorList)
            {
                // The predicate receives the candidate and mineActor; a true result skips the
                // candidate.
                if (ignoreCheckFunc != null && ignoreCheckFunc(target_actor, mineActor)) { continue; }

                // ターゲット機体の稼働確認
                if (!target_actor.worldObject.IsActive()) { continue; }

                // 内部処理へ受け渡して範囲内か検索する
                var resultDist = InnerSearchTarget(target_actor, rangeSqr, mulRadius, in plane_right_normal, in plane_left_normal);

                // 現在までの最短よりも近ければターゲット情報を更新
                if (resultDist < rangeSqr)
                {
                    // InnerSearchTarget already requires dist < len, so any result other than
                    // MaxValue is nearer than the current best. On equal distances the earlier
                    // actor stays: hits at squared 49, 25 and 25 leave the second one, because the
                    // third fails the strict test against 25.
                    rangeSqr = resultDist;
                    resultTargetActor = target_actor;
                }
            }

            // Null when the list is empty or nothing lies in the fan.
            return resultTargetActor;
        }

        /// <summary>
        /// ターゲットの検索実行
        /// </summary>
        /// <param name="targetActorList">検索対象一覧</param>
        /// <param name="mulRadius">当たり判定拡大率</param>
        /// <returns>ターゲット</returns>
        public Actor SearchTargetLockOn(LinkedList<Actor> targetActorList, float mulRadius = 0.1f)
        {
            // A null list yields no target.
            if (targetActorList == null) { return null; }
            float rangeSqr = this.range * this.range;

            // t_dot holds the forward dot product of the current same-tier choice; -1 is the
            // lowest value for a unit forward, so the first tie comparison can win.
            float t_dot = -1;
            Actor resultTargetActor = null;

            // 平面ベクトル計算
            this.CalculateFanPlaneVector(out var plane_right_normal, out var plane_left_normal);

            // priority starts at -1, so actors below -1 are never chosen, and any priority of 0 or
            // more takes the higher-tier branch the first time it is seen.
            int priority = -1;

            foreach (var target_actor in targetActorList)
            {
                // ターゲット機体の稼働確認
                if (!target_actor.worldObject.IsActive()) { continue; }

                // Only actors with the AppLockOn spec take part; InnerSearchTargetLockOn checks
                // this again.
                if (!target_actor.isSpec(Actor.Spec.AppLockOn)) { continue; }

                // Tiers lower than the current choice are skipped without any geometry test.
                if (target_actor.lockOnPriority < priority) { continue; }

                // A higher priority replaces the current choice whenever the actor is in the fan.
                // It is measured against the full range, not a lower-priority hit's distance.
                if (target_actor.lockOnPriority > priority)
                {
                    // 内部処理へ受け渡して範囲内か検索する
                    var resultDist = InnerSearchTargetLockOn(target_actor, this.range * this.range, mulRadius, in plane_right_normal, in plane_left_normal);
                    // On a miss the tier stays unchanged, so a later actor of the same higher
                    // priority still gets the full-range test.
                    if (resultDist != float.MaxValue)
                    {
                        // From here on, rangeSqr bounds later same-tier candidates to this actor's
                        // distance; t_dot keeps its earlier value.
                        rangeSqr = resultDist;
                        priority = target_actor.lockOnPriority;
                        resultTargetActor = target_actor;
                    }

                    // Higher-tier handling ends here and skips the same-tier logic below.
                    continue;

                }
                {
                    // 内部処理へ受け渡して範囲内か検索する
                    var resultDist = InnerSearchTargetLockOn(target_actor, rangeSqr, mulRadius, in plane_right_normal, in plane_left_normal);

                    // Same tier: the limit is the current best squared distance, so only strictly
                    // nearer actors return a value.
                    if (resultDist == float.MaxValue) { continue; }

                    // The facing direction uses the actor's transform, not the lock mark bone used
                    // for the distance.
                    var resultActorVector = (target_actor.transform.position - this.position).normalized;
                    var result_dot = Vector3.Dot(this.forward, resultActorVector);

                    // Inside a window of 3²=9 squared units, the actor more in line with forward
                    // wins instead of the nearer one. Example: with the best at 100 (10 m), a
                    // candidate at 95 is only 5 apart and replaces the best only if its dot
                    // exceeds t_dot. A candidate at 80 is 20 apart and falls to the nearer rule.
                    // Because the window is in squared units, at 10 m it spans only about 0.45 m.
                    if (Mathf.Abs(resultDist - rangeSqr) < 3 * 3)
                    {
                        if (result_dot > t_dot)
                        {
                            rangeSqr = resultDist;
                            resultTargetActor = target_actor;
                            t_dot = result_dot;
                        }
                        // A tied candidate with a lower dot is dropped.
                        continue;

                    }

                    // Outside the window, the candidate is nearer by more than 9 squared units. It
                    // replaces the best and its dot becomes the new tiebreak reference.
                    if (resultDist < rangeSqr)
                    {
                        // 現在までの最短(or min_dot)よりも近ければターゲット情報を更新
                        rangeSqr = resultDist;
                        resultTargetActor = target_actor;
                        t_dot = result_dot;
                    }
                }
            }

            // Null when no lock-on actor lies in the fan.
            return resultTargetActor;
        }

        /// <summary>
        /// ターゲットの検索実行
        /// </summary>
        /// <param name="targetActorList">検索対象一覧</param>
        /// <param name="mulRadius">当たり判定拡大率</param>
        /// <returns>ターゲット</returns>
        public Actor SearchTargetDecoy(LinkedList<Actor> targetActorList, float mulRadius = 1.0f, Actor mine = null)
        {
            // Without mine (no attract-decoy spec to read) the first branch applies. Returning
            // true drops the target.
            bool _searchIgnoreFunction(Actor target, Actor mine)
            {
                // 引き寄せデコイが自分の持ち物かつターゲットがギミックデコイの場合はそちらを優先
                if (mine == null || !mine.isSpec(Actor.Spec.specAppAttractDecoy))
                {
                    // デコイ or プレイヤー以外
                    return (target.actorType != DataTableActorType.ID.PLAYER);
                }
                else
                {
                    // キャラがギミックデコイでなければ除外しない
                    if (target.actorID != DataTableActor.ID.GIMMICK_CHAR_041)
                    {
                        // When mine has the attract-decoy spec, every actor other than the gimmick
                        // decoy is kept.
                        return false;
                    }
                    else
                    {
                        // A gimmick decoy farther than ATTRACT_LENGTH from mine is dropped; one at
                        // exactly that distance is kept. Comparing squared lengths avoids a square
                        // root.
                        if ((target.transform.position - mine.transform.position).sqrMagnitude
                            > ActorBrainGimmickDecoy.ATTRACT_LENGTH * ActorBrainGimmickDecoy.ATTRACT_LENGTH)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }


            // A null list yields no target.
            if (targetActorList == null) { return null; }
            // rangeSqr is the best squared distance so far and shrinks with each accepted hit.
            float rangeSqr = this.range * this.range;

            Actor resultTargetActor = null;

            // 平面ベクトル計算
            this.CalculateFanPlaneVector(out var plane_right_normal, out var plane_left_normal);

            foreach (var target_actor in targetActorList)
            {
                // ターゲット機体の稼働確認
                if (!target_actor.worldObject.IsActive()) { continue; }

                // 特定の条件で判定を無視
                if (_searchIgnoreFunction(target_actor, mine)) { continue; }

                //お互いに優先順位が異なる場合は切り替えもする
                float locRangeSqr = rangeSqr;
                // A prioritized actor facing a current non-prioritized choice is tested against
                // the full range, so it can take over even when it is farther away. Example: with
                // range 10 and the current non-decoy at squared 16, a decoy at squared 64 passes
                // against 100 and replaces it.
                if (target_actor.actorID == kPrioritizeActorID && (resultTargetActor != null && resultTargetActor.actorID != kPrioritizeActorID))
                {
                    locRangeSqr = this.range * this.range; ;
                }

                // 内部処理へ受け渡して範囲内か検索する
                var resultDist = InnerSearchTarget(target_actor, locRangeSqr, mulRadius, in plane_right_normal, in plane_left_normal);

                // 現在までの最短よりも近ければターゲット情報を更新
                if (resultDist < locRangeSqr)
                {
                    // Once a prioritized actor is held, a non-prioritized one is passed over no
                    // matter how close it is.
                    if (target_actor.actorID != kPrioritizeActorID && resultTargetActor != null && resultTargetActor.actorID == kPrioritizeActorID)
                    {
                        //優先IDでなかった場合はすでに決定してるほうが優先順位高いので何もしないで続行
                        continue;
                    }
                    else
                    {
                        //優先IDかつ優先IDでないもので上がってきたものを置き換えのばあいはそのまま新しいほうと置き換えなので続行
                        rangeSqr = resultDist;
                        // Between two prioritized actors, or two non-prioritized ones, the nearer
                        // wins, with the earlier one kept on ties.
                        resultTargetActor = target_actor;
                    }
                }
            }

            // Null when every actor was filtered out or missed the fan.
            return resultTargetActor;
        }

        /// <summary>
        /// ターゲットの検索実行(複数ターゲットを取るバージョン)
        /// </summary>
        /// <param name="resultArray">結果のターゲットを格納する配列</param>
        /// <param name="targetActorList">検索対象一覧</param>
        /// <param name="mulRadius">当たり判定拡大率</param>
        /// <param name="ignoreCheckFunc">無視するアクターのチェック関数</param>
        /// <returns>ターゲットが追加された件数</returns>
        public int SearchTargetToArray(Actor[] resultArray, LinkedList<Actor> targetActorList, float mulRadius = 1.0f, Func<Actor, bool> ignoreCheckFunc = null)
        {
            // A null list adds nothing, returns 0 and leaves resultArray untouched.
            if (targetActorList == null) { return 0; }
            // The limit stays at the full squared range, so every hit is stored, not only
            // ever-nearer ones.
            float rangeSqr = this.range * this.range;
            float nearSqr = this.near * this.near;
            // resultArray needs at least one element if anything can match, since each hit is
            // stored before the capacity check.
            var resultArrayLength = resultArray.Length;

            // 平面ベクトル計算
            this.CalculateFanPlaneVector(out var plane_right_normal, out var plane_left_normal);

            // 結果格納数
            int resultCount = 0;

            // Hits are stored in list order, not sorted by distance.
            foreach (var target_actor in targetActorList)
            {
                // ターゲット機体の稼働確認
                if (!target_actor.worldObject.IsActive()) { continue; }

                // 特定条件で無視
                if (ignoreCheckFunc != null && ignoreCheckFunc(target_actor)) { continue; }

                // 内部処理へ受け渡して範囲内か検索する
                var resultDist = InnerSearchTarget(target_actor, rangeSqr, mulRadius, in plane_right_normal, in plane_left_normal);

                // 検索条件と合致した場合は配列にアクターを登録
                if (resultDist < rangeSqr && resultDist > nearSqr)
                {
                    // Slots beyond the returned count keep whatever they held before.
                    resultArray[resultCount] = target_actor;
                    ++resultCount;

                    // 配列のサイズチェック（追加可能件数がないため終了)
                    if (resultCount >= resultArrayLength)
                    {
                        // Once the array is full, the remaining actors are not examined, even
                        // nearer ones.
                        return resultCount;
                    }
                }
            }

            // 発見件数を返す
            return resultCount;
        }

        /// <summary>
        /// ターゲットの検索実行(複数ターゲットを取るバージョン)
        /// </summary>
        /// <param name="resultArray">結果のターゲットを格納する配列</param>
        /// <param name="targetActorList">検索対象一覧</param>
        /// <param name="mulRadius">当たり判定拡大率</param>
        /// <param name="ignoreCheckFunc">無視するアクターのチェック関数</param>
        /// <returns>ターゲットが追加された件数</returns>
        public int SearchTargetToArrayLockOn(Actor[] resultArray, LinkedList<Actor> targetActorList, float mulRadius = 1.0f, Func<Actor, bool> ignoreCheckFunc = null)
        {
            // A null list adds nothing and returns 0.
            if (targetActorList == null) { return 0; }
            float rangeSqr = this.range * this.range;
            float nearSqr = this.near * this.near;
            var resultArrayLength = resultArray.Length;

            // 平面ベクトル計算
            this.CalculateFanPlaneVector(out var plane_right_normal, out var plane_left_normal);

            // 結果格納数
            int resultCount = 0;

            // Same collection rule as SearchTargetToArray, but hits come from
            // InnerSearchTargetLockOn. They therefore need the AppLockOn spec and are measured
            // from their lock mark bone.
            foreach (var target_actor in targetActorList)
            {
                // ターゲット機体の稼働確認
                if (!target_actor.worldObject.IsActive()) { continue; }

                // 特定条件で無視
                if (ignoreCheckFunc != null && ignoreCheckFunc(target_actor)) { continue; }

                // 内部処理へ受け渡して範囲内か検索する
                var resultDist = InnerSearchTargetLockOn(target_actor, rangeSqr, mulRadius, in plane_right_normal, in plane_left_normal);

                // 検索条件と合致した場合は配列にアクターを登録
                if (resultDist < rangeSqr && resultDist > nearSqr)
                {
                    resultArray[resultCount] = target_actor;
                    ++resultCount;

                    // 配列のサイズチェック（追加可能件数がないため終了)
                    if (resultCount >= resultArrayLength)
                    {
                        // A full array ends the scan early, as in SearchTargetToArray.
                        return resultCount;
                    }
                }
            }

            // 発見件数を返す
            return resultCount;
        }

        /// <summary>
        /// ターゲットの検索実行
        /// </summary>
        /// <param name="target">ターゲット</param>
        /// <param name="mulRadius">当たり判定拡大率</param>
        /// <returns>ターゲットが範囲内にいたか</returns>
        public bool SearchTarget(Actor target, float mulRadius = 1.0f)
        {
            // Unlike the list searches, no active or ignore check is made here; only
            // InnerSearchTarget decides, and a null target gives false.
            var range_sq = this.range * this.range;

            // 平面ベクトル計算
            this.CalculateFanPlaneVector(out var plane_right_normal, out var plane_left_normal);

            // 内部処理へ受け渡して範囲内か検索する
            var resultDist = InnerSearchTarget(target, range_sq, mulRadius, in plane_right_normal, in plane_left_normal);

            // 範囲内であれば true
            if (resultDist <= range_sq)
            {
                // A hit's value is always below range_sq, so this branch is taken exactly when
                // InnerSearchTarget found the target.
                return true;
            }

            return false;
        }

        /// <summary>
        /// ターゲットの検索実行
        /// </summary>
        /// <param name="targetActorList">検索対象一覧</param>
        /// <param name="ignoreActor">ターゲットに含めないアクター</param>
        /// <param name="mulRadius">当たり判定拡大率</param>
        /// /// <returns>ターゲット</returns>
        public Actor SearchTarget(LinkedList<Actor> targetActorList, Actor ignoreActor, float mulRadius = 1.0f)
        {
            // A null list yields no target.
            if (targetActorList == null) { return null; }
            float rangeSqr = this.range * this.range;

            Actor resultTargetActor = null;

            // 平面ベクトル計算
            this.CalculateFanPlaneVector(out var plane_right_normal, out var plane_left_normal);

            // Same nearest-hit rule as the first SearchTarget, but only the actor that is
            // reference-equal to ignoreActor is skipped.
            foreach (var target_actor in targetActorList)
            {
                // ターゲット機体の稼働確認
                if (!target_actor.worldObject.IsActive()) { continue; }

                // 自身だった場合は無視
                if (target_actor == ignoreActor) { continue; }

                // 内部処理へ受け渡して範囲内か検索する
                var resultDist = InnerSearchTarget(target_actor, rangeSqr, mulRadius, in plane_right_normal, in plane_left_normal);

                // 現在までの最短よりも近ければターゲット情報を更新
                if (resultDist < rangeSqr)
                {
                    // Ties keep the earlier actor, since InnerSearchTarget needs a strictly
                    // smaller distance.
                    rangeSqr = resultDist;
                    resultTargetActor = target_actor;
                }
            }

            return resultTargetActor;
        }

        /// <summary>
        /// ターゲットが範囲内にいるか判定
        /// </summary>
        /// <param name="target">判定するターゲット</param>
        /// <param name="len">距離</param>
        /// <param name="mulRadius">当たり判定拡大率</param>
        /// <param name="plane_right_normal">扇型の右端ベクトル</param>
        /// <param name="plane_left_normal">扇型の左端ベクトル</param>
        /// <returns>距離の2乗の値をすべてチェックして返す　または　計算途中に圏外を検知した場合はfloat.MaxValueを返す</returns>
        private float InnerSearchTarget(Actor target, float len, float mulRadius, in Vector3 plane_right_normal, in Vector3 plane_left_normal)
        {
            //NULLは範囲内ではないので注意
            if (target == null)
            {
                // Every miss is reported as float.MaxValue, which no caller accepts as a hit.
                return float.MaxValue;
            }

            // ターゲット機体が死亡状態なら対象外
            if (target.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
            {
                return float.MaxValue;
            }

            // ターゲットとの位置計算
            var targetPos = target.transform.position;
            // mulRadius scales the body radius that widens the height band and the fan sides; the
            // distance test below ignores it.
            var targetRadius = target.bodyInformation.radius * mulRadius;
            // height is relative to the search origin, the same frame as minHeight and maxHeight.
            float height = targetPos.y - this.position.y;

            // 高さ判定チェック
            if (height + targetRadius < minHeight)
            {
                //無効扱いに
                return float.MaxValue;
            }

            // A target is rejected only when its whole vertical extent, height±radius, lies
            // outside the band. Example: with a band of -2 to 3, height 4 and radius 1.5 give a
            // bottom of 2.5, so the target passes.
            if (height - targetRadius > maxHeight)
            {
                //無効扱いに
                return float.MaxValue;
            }

            // ターゲット機体の当たり判定幅の一番端側を計算
            var plane_targetRadius_right = targetPos + plane_right_normal * targetRadius;
            // Pushing the center by the radius along a plane's normal turns each side test into
            // dot(center − position, n) + radius·|forward|² against 0.
            var plane_targetRadius_left = targetPos + plane_left_normal * targetRadius;

            // 始点から当たり判定までのベクトルに変換
            var nowActor_fan_right = plane_targetRadius_right - this.position;
            var nowActor_fan_left = plane_targetRadius_left - this.position;


            // The two vectors are forward turned about the world Y axis by 90−fov/2 and fov/2−90
            // degrees, the inward normals of the fan's side planes. Below 180 the fan is the
            // intersection of both half-spaces, so failing either test rejects; at 180 or more it
            // is their union. Example: fov 90 and fov 270 both give normals at ±45°, covering the
            // 90° front wedge and everything but the 90° rear wedge respectively.
            if (fov < 180)
            {
                // 検索中アクターの右端が範囲外か判定
                if (Vector3.Dot(nowActor_fan_right, plane_right_normal) < 0f)
                {
                    // The center is more than a radius outside this side plane.
                    return float.MaxValue;
                }

                // 検索中アクターの左端が範囲外か判定
                if (Vector3.Dot(nowActor_fan_left, plane_left_normal) < 0f)
                {
                    return float.MaxValue;
                }
            }
            else
            {
                // For a fan of 180 degrees or more, a hit on either side is enough; at exactly 180
                // both normals equal forward.
                bool _is_hit = false;
                // 検索中アクターの右端が範囲外か判定
                if (Vector3.Dot(nowActor_fan_right, plane_right_normal) > 0f)
                {
                    _is_hit = true;
                }

                // 検索中アクターの左端が範囲外か判定
                if (Vector3.Dot(nowActor_fan_left, plane_left_normal) > 0f)
                {
                    _is_hit = true;
                }

                if (!_is_hit)
                {
                    // Missed only when both radius-widened points lie on or behind their planes,
                    // inside the uncovered rear wedge.
                    return float.MaxValue;
                }

            }

            // 閾値判定処理
            var dist = (target.transform.position - this.position).sqrMagnitude;
            // The distance is measured to the actor's transform center without the radius, squared
            // to match len.
            var near_sq = near * near;
            // Both bounds are strict, so an actor at exactly range or exactly near misses.
            if (dist < len && dist > near_sq)
            {
                // Callers compare this squared distance against their own limits.
                return dist;
            }
            else
            {
                return float.MaxValue;
            }
        }
        /// <summary>
        /// Same test as InnerSearchTarget, but it also requires the AppLockOn spec. It measures
        /// height, fan and distance from the lock mark bone when lockMarkNode names one that the
        /// bone collection returns, and from the actor's transform otherwise.
        /// </summary>
        private float InnerSearchTargetLockOn(Actor target, float len, float mulRadius, in Vector3 plane_right_normal, in Vector3 plane_left_normal)
        {
            //NULLは範囲内ではないので注意
            if (target == null)
            {
                return float.MaxValue;
            }

            // ターゲット機体が死亡状態なら対象外
            if (target.actPlayback.isState(ActPlaybackState.State.ActTypeDead))
            {
                return float.MaxValue;
            }

            // ロックオンスペックがないアクターはLockOn範囲外の可能性があるので注意
            if (!target.isSpec(Actor.Spec.AppLockOn))
            {
                return float.MaxValue;
            }

            // ターゲットとの位置計算
            var targetTrans = target.lockMarkNode == DataTableBoneCollection.ID.NONE ? null : target.boneCollection.GetBone(target.lockMarkNode);

            // ノードが未指定の場合、もしくは所持していない時はアクター本体から読み取る
            if (targetTrans == null)
            {
                // This covers both a lockMarkNode of NONE and a bone the collection returns as
                // null.
                targetTrans = target.transform;
            }
            var targetPos = targetTrans.position;
            // The radius still comes from bodyInformation, but is applied around the bone
            // position.
            var targetRadius = target.bodyInformation.radius * mulRadius;
            float height = targetPos.y - this.position.y;

            // 高さ判定チェック
            if (height + targetRadius < minHeight)
            {
                //無効扱いに
                return float.MaxValue;
            }

            if (height - targetRadius > maxHeight)
            {
                //無効扱いに
                return float.MaxValue;
            }

            // ターゲット機体の当たり判定幅の一番端側を計算
            var plane_targetRadius_right = targetPos + plane_right_normal * targetRadius;
            var plane_targetRadius_left = targetPos + plane_left_normal * targetRadius;

            // 始点から当たり判定までのベクトルに変換
            var nowActor_fan_right = plane_targetRadius_right - this.position;
            var nowActor_fan_left = plane_targetRadius_left - this.position;


            // Same fan rule as InnerSearchTarget: intersection below 180 degrees, union at 180 or
            // more.
            if (fov < 180)
            {
                // 検索中アクターの右端が範囲外か判定
                if (Vector3.Dot(nowActor_fan_right, plane_right_normal) < 0f)
                {
                    return float.MaxValue;
                }

                // 検索中アクターの左端が範囲外か判定
                if (Vector3.Dot(nowActor_fan_left, plane_left_normal) < 0f)
                {
                    return float.MaxValue;
                }
            }
            else
            {
                bool _is_hit = false;
                // 検索中アクターの右端が範囲外か判定
                if (Vector3.Dot(nowActor_fan_right, plane_right_normal) > 0f)
                {
                    _is_hit = true;
                }

                // 検索中アクターの左端が範囲外か判定
                if (Vector3.Dot(nowActor_fan_left, plane_left_normal) > 0f)
                {
                    _is_hit = true;
                }

                if (!_is_hit)
                {
                    return float.MaxValue;
                }

            }

            // 閾値判定処理
            var dist = (targetPos - this.position).sqrMagnitude;
            // Unlike InnerSearchTarget, the distance uses the bone position, so lock-on ranking
            // follows the lock mark.
            var near_sq = near * near;
            if (dist < len && dist > near_sq)
            {
                return dist;
            }
            else
            {
                return float.MaxValue;
            }
        }

        /// <summary>
        /// 扇ベクトルの算出
        /// </summary>
        /// <param name="left">左端</param>
        /// <param name="right">右端</param>
        private void CalculateFanPlaneVector(out Vector3 left, out Vector3 right)
        {
            // 扇の右端の後方ベクトルを算出
            right = Quaternion.Euler(0, fov * 0.5f - 90, 0) * forward;

            // 扇の左端の後方ベクトルを算出
            left = Quaternion.Euler(0, -fov * 0.5f + 90, 0) * forward;
        }
    }
}
